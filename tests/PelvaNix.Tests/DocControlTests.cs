using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Transmittals, submittals and review packages, through their business classes as the host calls them.</summary>
    public class DocControlTests
    {
        private static string Messages(CBaton oBaton)
        {
            return string.Join(" | ", oBaton.Messages.Select(m => m.Message));
        }

        private static CBaton SignedIn(int iLoginId)
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return oBaton;
        }

        /// <summary>A session of a new user who is not the administrator (with USER_ID iUserId when given).</summary>
        private static CBaton SignedInAsNewUser(string sLogin, int iLoginId, int? iUserId = null)
        {
            if (iUserId.HasValue)
            {
                Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME) VALUES ({1}, {0}, {0}) RETURNING USER_ID", sLogin, iUserId.Value.ToString());
            }
            else
            {
                Query("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ({0}, {0}) RETURNING USER_ID", sLogin);
            }
            Query("INSERT INTO LOGIN_DETAILS (LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, WORKSTATION_NAME, SERVER_ID) VALUES ({1}, {0}, '127.0.0.1', 'tests', 1) RETURNING LOGIN_ID", sLogin, iLoginId.ToString());
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(new CAccessControl(ref oBaton).GenerateToken("1", iLoginId.ToString(), sLogin, "127.0.0.1", ""), ref bIdle));
            return oBaton;
        }

        /// <summary>AttachTransmittalDocs puts the documents on transmittal iTransId, and succeeds.</summary>
        private static void Attach(CTransmittal oTransmittal, CBaton oBaton, int iTransId, params int[] aiDocIds)
        {
            DataSet oAttach = oTransmittal.GetSchemaAttachTransmittalDocs();
            oAttach.Tables["INPUT_MAIN"].Rows.Add(1, iTransId);
            foreach (int iDocId in aiDocIds)
            {
                DataRow oDoc = oAttach.Tables["INPUT_TRANS_DOC_DETAILS"].NewRow();
                oDoc["PROCESS_ID"] = 1;
                oDoc["IDOC_ID"] = iDocId;
                oAttach.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Add(oDoc);
            }
            Assert.True(oTransmittal.AttachTransmittalDocs(oAttach) == ReturnCode.Success, Messages(oBaton));
        }

        /// <summary>
        /// A transmittal created by TransmittalOperations Create on a project of its own for login iLoginId, who is given the
        /// create right on transmittals (sent to sRecipient when given); its TRANS_ID.
        /// </summary>
        internal static int CreatedTransmittal(int iLoginId, out CBaton oBaton, out CTransmittal oTransmittal, out int iOrderId, string sRecipient = null)
        {
            oBaton = SignedIn(iLoginId);
            Grant(oBaton, CEnumerator.Objects.Transmittal, (int)CEnumerator.Masters.Security.Create);
            iOrderId = PutProject(iLoginId);
            oTransmittal = new CTransmittal(ref oBaton);
            DataSet oInput = TransmittalInput(oTransmittal, iOrderId, Unique("TR"));
            if (sRecipient != null)
            {
                oInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Add(1, sRecipient, (int)CTransmittal.e_MailUserType.CC_USER);
            }
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Create, ref oInput) == ReturnCode.Success, Messages(oBaton));
            return Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"]);
        }

        /// <summary>Release (TransmittalOperations) of transmittal iTransId dated dtOn.</summary>
        private static ReturnCode Release(CTransmittal oTransmittal, int iTransId, DateTime dtOn)
        {
            DataSet oRelease = null;
            Assert.Equal(ReturnCode.Success, oTransmittal.GetInputSchema(CEnumerator.Transmittal.Operations.Release, ref oRelease));
            oRelease.Tables["INPUT_MAIN"].Rows.Add(1, iTransId, dtOn.ToString("yyyy-MM-dd"), 0, 0);
            return oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Release, ref oRelease);
        }

        /// <summary>
        /// A number the generator gives out for the object type (CNumberGenerator.ValidateGeneratedNumber: 39 a submittal, 40 a package): an automatic block and a
        /// template of that type made through their entries, starting at a random number so that runs do not meet.
        /// </summary>
        private static string GeneratedNumber(CBaton oBaton, int iObjectType)
        {
            Wrench_DataContract.Master.BlockMaster oBlock = new Wrench_DataContract.Master.BlockMaster { PROCESS_ID = 1, BLOCK_CODE = Unique("NO"), BLOCK_DESC = "Serial",
                BLOCK_TYPE = (int)CEnumerator.NumberGenerator.BlockType.Autogenerate, DATA_TYPE = (int)CEnumerator.NumberGenerator.DataType.Numeric, LENGTH = 8 };
            AssertSucceeded(new GateWay.CMaster().CreateBlockMaster(new Wrench_DataContract.Master.BlockMasterRequest { Token = oBaton.msToken, blockMaster = new List<Wrench_DataContract.Master.BlockMaster> { oBlock } }));
            int iStart = new Random().Next(10000000, 90000000);
            string sTemplateId = NumberingTests.Template(oBaton.msToken, Unique("TPL"), "Numbers", oBlock.BLOCK_ID, iStart, 99999999, iStart, iObjectType);
            CNumberGenerator oGenerator = new CNumberGenerator(ref oBaton);
            DataSet oInput = oGenerator.GetSchemaGenerateNumber();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, sTemplateId, 0);
            oInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Add(1, oBlock.BLOCK_ID, null);
            Assert.True(oGenerator.GenerateNumber(ref oInput) == ReturnCode.Success, Messages(oBaton));
            return oInput.Tables["INPUT_MAIN"].Rows[0]["GEN_NO"].ToString();
        }

        /// <summary>A right on an object type, granted to ADMIN at master level as ManageSecurity grants it.</summary>
        private static void Grant(CBaton oBaton, CEnumerator.Objects eObject, int iRight)
        {
            GrantOnMasterItem(oBaton, (int)eObject, "ADMIN", iRight);
        }

        /// <summary>A project with the transmittal type TRA set up for it.</summary>
        private static int PutProject(int iOrderId)
        {
            Query("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, ORDER_DESCRIPTION, GENO_KEY) VALUES ({0}, {1}, 'Document control', 1) ON CONFLICT DO NOTHING RETURNING ORDER_ID", iOrderId.ToString(), "DC-" + iOrderId);
            Query("INSERT INTO ORDER_TRANSMITTAL_TYPES (ORDER_ID, TRANS_TYPE_CODE, AGING_DAYS) SELECT {0}, 'TRA', 5 WHERE NOT EXISTS (SELECT 1 FROM ORDER_TRANSMITTAL_TYPES WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = 'TRA') RETURNING ORDER_ID", iOrderId.ToString());
            return iOrderId;
        }

        /// <summary>A document registered in the project under genealogy node 2 (or iGenoKey), in system oSystemId if given, as the host registers it (AddDocument).</summary>
        private static int PutDocument(CBaton oBaton, int iOrderId, string sFileContent = null, int iGenoKey = 2, object oSystemId = null)
        {
            Query("INSERT INTO REV_SERIES_DTL_MSTR (REV_SERIES_ID, INTERNAL_REV_NO, EXTERNAL_REV_NO) VALUES (1, 0, '0') ON CONFLICT DO NOTHING RETURNING REV_SERIES_ID");
            Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (2, 0, 1, 'DOCUMENTS', 'Documents', '2') ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            Query("INSERT INTO DP_LEVEL_DOC (GENO_KEY, ALLOW_ADD_DUMMY_DOC_NO, GENO_CORRES) VALUES (2, 0, 1) ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            Grant(oBaton, CEnumerator.Objects.DOCUMENT, (int)CEnumerator.Masters.Security.Edit);
            CDocument oDocument = new CDocument(ref oBaton);
            DataSet oInput = DocumentTests.AddInput(oDocument, Unique("DOC").Replace(' ', '-'));
            oInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] = iOrderId;
            oInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] = iGenoKey;
            oInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"] = oSystemId ?? DBNull.Value;
            if (sFileContent != null)
            {
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = DocumentTests.TempFile(oDocument, sFileContent);
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = Unique("file").Replace(' ', '-') + ".txt";
            }
            // (In a level without document settings, DP_LEVEL_DOC, it is added with a warning.)
            ReturnCode eAdded = oDocument.AddDocument(ref oInput);
            Assert.True(eAdded == ReturnCode.Success || iGenoKey != 2 && eAdded == ReturnCode.Warning, Messages(oBaton));
            return Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
        }

        /// <summary>A document registered in the project (PutDocument) and approved: DOC_STATUS 1, as CDocument.ValidateDeleteAssoDocument reads it, which UpdateDocument writes as given.</summary>
        private static int ApprovedDocument(CBaton oBaton, int iOrderId)
        {
            int iDocId = PutDocument(oBaton, iOrderId);
            GrantOnNode(oBaton, 2, "ADMIN", (int)CEnumerator.Document.Security.EditWorkInProgress);
            WorkflowTests.SetStatus(oBaton, iDocId.ToString(), 1);
            return iDocId;
        }

        #region Transmittals

        private static DataSet TransmittalInput(CTransmittal oTransmittal, int iOrderId, string sRefNo)
        {
            DataSet oInput = null;
            Assert.Equal(ReturnCode.Success, oTransmittal.GetInputSchema(CEnumerator.Transmittal.Operations.Create, ref oInput));
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["TRANS_REF_NO"] = sRefNo;
            oRow["TRANS_CATEGORY"] = (int)CEnumerator.Transmittal.Category.DISTRIBUTION;
            oRow["TRANS_TYPE_CODE"] = "TRA";
            oRow["PROJECT_ID"] = iOrderId;
            oRow["TRANS_DESC"] = "Transmittal " + sRefNo;
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
            return oInput;
        }

        /// <summary>
        /// Two transmittals created on a project are read back through GetTransmittalDetails; a second one with the
        /// reference number of the first is refused.
        /// </summary>
        [Fact]
        public void TransmittalsCreatedAreReadBackAndARepeatedNumberIsRefused()
        {
            CBaton oBaton = SignedIn(57000);
            Grant(oBaton, CEnumerator.Objects.Transmittal, (int)CEnumerator.Masters.Security.Create);
            int iOrderId = PutProject(31000);
            CTransmittal oTransmittal = new CTransmittal(ref oBaton);
            string sFirst = Unique("TR"), sSecond = Unique("TR");

            DataSet oInput = TransmittalInput(oTransmittal, iOrderId, sFirst);
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Create, ref oInput) == ReturnCode.Success, Messages(oBaton));
            int iFirstId = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"]);
            oInput = TransmittalInput(oTransmittal, iOrderId, sSecond);
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Create, ref oInput) == ReturnCode.Success, Messages(oBaton));
            int iSecondId = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"]);
            Assert.NotEqual(iFirstId, iSecondId);

            DataSet oDetails = null;
            Assert.True(oTransmittal.GetTransmittalDetails(iFirstId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(sFirst, oDetails.Tables["TRANSMITTAL_HEADER"].Rows[0]["TRANS_REF_NO"].ToString());
            Assert.True(oTransmittal.GetTransmittalDetails(iSecondId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(sSecond, oDetails.Tables["TRANSMITTAL_HEADER"].Rows[0]["TRANS_REF_NO"].ToString());

            // The new transmittal's description is updated (UpdateTransmittal) and read back.
            Assert.Equal(ReturnCode.Success, oTransmittal.GetInputSchema(CEnumerator.Transmittal.Operations.Update, ref oInput));
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, iFirstId, sFirst, ((int)CEnumerator.Transmittal.Category.DISTRIBUTION).ToString(), "TRA", null, "Updated " + sFirst);
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Update, ref oInput) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oTransmittal.GetTransmittalDetails(iFirstId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Updated " + sFirst, oDetails.Tables["TRANSMITTAL_HEADER"].Rows[0]["TRANS_DESC"].ToString());

            oInput = TransmittalInput(oTransmittal, iOrderId, sFirst);
            Assert.Equal(ReturnCode.Failure, oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Create, ref oInput));
            Assert.Contains("already", Messages(oBaton));
            // So is one whose lifecycle status does not exist (ZENDAVO_CARRIER_BIZ_TRANSMITTAL 17).
            oInput = TransmittalInput(oTransmittal, iOrderId, Unique("TR"));
            oInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"] = "NO-SUCH-LCS";
            Assert.NotEqual(ReturnCode.Success, oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Create, ref oInput));
            Assert.Contains("The lifecycle status (LCS code) of the transmittal does not exist.", Messages(oBaton));
            // One whose lifecycle status exists is created with it (the status's type is LIFECYCLE_STATUS_MASTER.STATUS_TYPE).
            Query("INSERT INTO LIFECYCLE_STATUS_MASTER (STATUS_CODE, STATUS_DESC, STATUS_TYPE) SELECT 'DC-IFR', 'For review', 0 WHERE NOT EXISTS (SELECT 1 FROM LIFECYCLE_STATUS_MASTER WHERE STATUS_CODE = 'DC-IFR') RETURNING STATUS_CODE");
            oInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"] = "DC-IFR";
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Create, ref oInput) == ReturnCode.Success, Messages(oBaton));
            int iLcsTransId = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"]);
            Assert.Equal("DC-IFR", Scalar("SELECT LCS_CODE FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}", iLcsTransId.ToString()).ToString());

            // A document registered as the host registers it is attached to the first transmittal and read back.
            int iDocId = ApprovedDocument(oBaton, iOrderId);
            Attach(oTransmittal, oBaton, iFirstId, iDocId);
            Assert.True(oTransmittal.GetTransmittalDetails(iFirstId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(iDocId.ToString(), oDetails.Tables["DOC_DETAILS"].Rows[0]["IDOC_ID"].ToString());
            Assert.Equal(Scalar("SELECT FILE_ID FROM DOC_INFO WHERE IDOC_ID = {0} AND FILE_ID > 0", iDocId.ToString()).ToString(), oDetails.Tables["DOC_DETAILS"].Rows[0]["FILE_ID"].ToString());
            Assert.Equal(iDocId.ToString(), oDetails.Tables["UPLOADED_FILES"].Rows[0]["IDOC_ID"].ToString());

            // The attached document's copies and remarks are updated (UpdateTransmittalDocs).
            DataSet oUpdateDocs = oTransmittal.GetSchemaUpdateTransmittalDocs();
            oUpdateDocs.Tables["INPUT_MAIN"].Rows.Add(1, iFirstId);
            DataRow oUpdateDoc = oUpdateDocs.Tables["INPUT_TRANS_DOC_DETAILS"].NewRow();
            oUpdateDoc["PROCESS_ID"] = 1;
            oUpdateDoc["IDOC_ID"] = iDocId;
            oUpdateDoc["COPIES"] = 2;
            oUpdateDoc["REMARKS"] = "Two copies";
            oUpdateDocs.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Add(oUpdateDoc);
            Assert.True(oTransmittal.UpdateTransmittalDocs(oUpdateDocs) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Two copies", Scalar("SELECT REMARKS FROM TRANS_DOC_DET WHERE TRANS_ID = {0} AND IDOC_ID = {1}", iFirstId.ToString(), iDocId.ToString()).ToString());

            // Detaching a document the second transmittal does not hold is refused; from the first it is detached.
            DataSet oDetach = oTransmittal.GetSchemaDetachTransmittalDocs();
            oDetach.Tables["INPUT_MAIN"].Rows.Add(1, iSecondId);
            oDetach.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Add(1, iDocId);
            Assert.NotEqual(ReturnCode.Success, oTransmittal.DetachTransmittalDocs(oDetach));
            Assert.Contains("its documents could not be read", Messages(oBaton));
            oDetach = oTransmittal.GetSchemaDetachTransmittalDocs();
            oDetach.Tables["INPUT_MAIN"].Rows.Add(1, iFirstId);
            oDetach.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Add(1, iDocId);
            Assert.True(oTransmittal.DetachTransmittalDocs(oDetach) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oTransmittal.GetTransmittalDetails(iFirstId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(0, oDetails.Tables["DOC_DETAILS"].Rows.Count);
            Assert.Equal("", Scalar("SELECT TRANS_ID FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString()).ToString());

            // The document is attached to the transmittal with a lifecycle status too (PREFERENCE #95, PROJMGMT #80@CTransmittal.ValidateTransmittalDocs).
            Attach(oTransmittal, oBaton, iLcsTransId, iDocId);
            Assert.True(oTransmittal.GetTransmittalDetails(iLcsTransId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(iDocId.ToString(), oDetails.Tables["DOC_DETAILS"].Rows[0]["IDOC_ID"].ToString());

            // A transmittal not yet distributed cannot be acknowledged.
            DataSet oAck = oTransmittal.GetSchemaAcknowledge();
            oAck.Tables["INPUT_MAIN"].Rows.Add(1, iFirstId, "ADMIN", "2026-12-14 10:00:00", "received", "R1");
            Assert.NotEqual(ReturnCode.Success, oTransmittal.Acknowledge(oAck));
            Assert.Contains("Only a distributed transmittal can be acknowledged.", Messages(oBaton));

            // An update attaches a current revision to the second transmittal, which stays one of current revisions (TRANSMIT_OLD_REVISION 0).
            int iOtherDocId = PutDocument(oBaton, iOrderId);
            Assert.Equal(ReturnCode.Success, oTransmittal.GetInputSchema(CEnumerator.Transmittal.Operations.Update, ref oInput));
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, iSecondId, sSecond, ((int)CEnumerator.Transmittal.Category.DISTRIBUTION).ToString(), "TRA");
            DataRow oAdd = oInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].NewRow();
            oAdd["PROCESS_ID"] = 1;
            oAdd["IDOC_ID"] = iOtherDocId;
            oAdd["IS_OLD_REVISION"] = 0;
            oInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].Rows.Add(oAdd);
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Update, ref oInput) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(iOtherDocId.ToString(), Scalar("SELECT IDOC_ID FROM TRANS_DOC_DET WHERE TRANS_ID = {0}", iSecondId.ToString()).ToString());
            Assert.Equal("0", Scalar("SELECT TRANSMIT_OLD_REVISION FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}", iSecondId.ToString()).ToString());

            // Removing it asks the transmittal's Delete right (TRANSMITT_OPERATIONS): refused without it; with it the document is
            // detached and the transmittal is gone (GetTransmittalDetails refuses it), while the first one stays.
            Assert.Equal(ReturnCode.Success, oTransmittal.GetInputSchema(CEnumerator.Transmittal.Operations.Remove, ref oInput));
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, iSecondId);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Remove, ref oInput));
            Grant(oBaton, CEnumerator.Objects.Transmittal, (int)CEnumerator.Masters.Security.Delete);
            oBaton.Messages.Clear();
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Remove, ref oInput) == ReturnCode.Success, Messages(oBaton));
            Assert.NotEqual(ReturnCode.Success, oTransmittal.GetTransmittalDetails(iSecondId, ref oDetails));
            Assert.Equal("", Scalar("SELECT TRANS_ID FROM DOC_INFO WHERE IDOC_ID = {0}", iOtherDocId.ToString()).ToString());
            Assert.True(oTransmittal.GetTransmittalDetails(iFirstId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
        }

        /// <summary>
        /// An older revision of a document (its DOC_INFO_REV row, as a revision writes it) is attached with that
        /// revision's number and description, and UpdateTransmittalDocs reads it again; a revision the document lacks is refused.
        /// </summary>
        [Fact]
        public void AnOlderRevisionIsAttachedAndUpdatedWithItsOwnDetails()
        {
            int iTransId = CreatedTransmittal(68820, out CBaton oBaton, out CTransmittal oTransmittal, out int iOrderId);
            int iDocId = PutDocument(oBaton, iOrderId);
            string sDoc = iDocId.ToString(), sTrans = iTransId.ToString();
            string sOldDescription = Scalar("SELECT DOC_DESCRIPTION FROM DOC_INFO WHERE IDOC_ID = {0}", sDoc).ToString();
            Query("INSERT INTO DOC_INFO_REV (IDOC_ID, INT_REV_NO, DOC_NO, DOC_DESCRIPTION, DOC_STATUS, VERSION_NO, ORDER_ID, GENO_KEY) " +
                "SELECT IDOC_ID, INT_REV_NO, DOC_NO, DOC_DESCRIPTION, DOC_STATUS, VERSION_NO, ORDER_ID, GENO_KEY FROM DOC_INFO WHERE IDOC_ID = {0} RETURNING IDOC_ID", sDoc);
            Query("UPDATE DOC_INFO SET INT_REV_NO = 1, DOC_DESCRIPTION = 'Revision 1' WHERE IDOC_ID = {0} RETURNING IDOC_ID", sDoc);

            DataSet oAttach = oTransmittal.GetSchemaAttachTransmittalDocs();
            oAttach.Tables["INPUT_MAIN"].Rows.Add(1, iTransId);
            DataRow oDoc = oAttach.Tables["INPUT_TRANS_DOC_DETAILS"].NewRow();
            oDoc["PROCESS_ID"] = 1;
            oDoc["IDOC_ID"] = iDocId;
            oDoc["IS_OLD_REVISION"] = 1;
            oDoc["INT_REV_NO"] = 0;
            oDoc["VERSION_NO"] = 0;
            oAttach.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Add(oDoc);
            // A revision the document never had is refused (eTransmittal 10).
            oDoc["INT_REV_NO"] = 7;
            Assert.NotEqual(ReturnCode.Success, oTransmittal.AttachTransmittalDocs(oAttach));
            Assert.Contains("The document or the revision given was not found, so it was not attached.", Messages(oBaton));
            oDoc["INT_REV_NO"] = 0;
            Assert.True(oTransmittal.AttachTransmittalDocs(oAttach) == ReturnCode.Success, Messages(oBaton));
            DataSet oDetails = null;
            Assert.True(oTransmittal.GetTransmittalDetails(iTransId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("0", oDetails.Tables["DOC_DETAILS"].Rows[0]["INT_REV_NO"].ToString());
            Assert.Equal(sOldDescription, Scalar("SELECT DOC_DESCRIPTION FROM TRANS_DOC_DET WHERE TRANS_ID = {0} AND IDOC_ID = {1}", sTrans, sDoc).ToString());

            DataSet oUpdate = oTransmittal.GetSchemaUpdateTransmittalDocs();
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(1, iTransId);
            DataRow oRow = oUpdate.Tables["INPUT_TRANS_DOC_DETAILS"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["IDOC_ID"] = iDocId;
            oRow["REMARKS"] = "Revision 0 again";
            oRow["IS_OLD_REVISION"] = 1;
            oRow["INT_REV_NO"] = 0;
            oUpdate.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Add(oRow);
            Assert.True(oTransmittal.UpdateTransmittalDocs(oUpdate) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Revision 0 again", Scalar("SELECT REMARKS FROM TRANS_DOC_DET WHERE TRANS_ID = {0} AND IDOC_ID = {1}", sTrans, sDoc).ToString());
            Assert.Equal(sOldDescription, Scalar("SELECT DOC_DESCRIPTION FROM TRANS_DOC_DET WHERE TRANS_ID = {0} AND IDOC_ID = {1}", sTrans, sDoc).ToString());

            oRow["INT_REV_NO"] = 7;
            oRow["REMARKS"] = "No such revision";
            oTransmittal.UpdateTransmittalDocs(oUpdate);
            Assert.Contains("older revision of the document was not found", Messages(oBaton));
            Assert.Equal("Revision 0 again", Scalar("SELECT REMARKS FROM TRANS_DOC_DET WHERE TRANS_ID = {0} AND IDOC_ID = {1}", sTrans, sDoc).ToString());
        }

        /// <summary>
        /// DetachTransmittalDocs on a released transmittal (TRANS_STATUS 1 as Release writes it; Release itself stops at
        /// its right): the document is detached and the detach is logged with its own id (TRANSMITTAL #3002, TRANS_DOC_DET_DEL).
        /// </summary>
        [Fact]
        public void ADocumentDetachedFromAReleasedTransmittalIsLogged()
        {
            int iTransId = CreatedTransmittal(67860, out CBaton oBaton, out CTransmittal oTransmittal, out int iOrderId);
            int[] aiDocIds = { PutDocument(oBaton, iOrderId), PutDocument(oBaton, iOrderId) };
            Attach(oTransmittal, oBaton, iTransId, aiDocIds);
            Query("UPDATE TRANSMITTAL_MST SET TRANS_STATUS = 1, RELEASED_BY = 'ADMIN', RELEASED_ON = '2026-12-10' WHERE TRANS_ID = {0} RETURNING TRANS_ID", iTransId.ToString());

            DataSet oDetach = oTransmittal.GetSchemaDetachTransmittalDocs();
            oDetach.Tables["INPUT_MAIN"].Rows.Add(1, iTransId);
            foreach (int iDocId in aiDocIds)
            {
                oDetach.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Add(1, iDocId);
            }
            // A user who neither created the released transmittal nor administers is refused (SP 60).
            CBaton oOther = SignedInAsNewUser(Unique("DC").Replace(' ', '-'), 70362);
            Assert.NotEqual(ReturnCode.Success, new CTransmittal(ref oOther).DetachTransmittalDocs(oDetach.Copy()));
            Assert.Contains("Only the creator of the transmittal or an administrator may detach its documents.", Messages(oOther));
            Assert.True(oTransmittal.DetachTransmittalDocs(oDetach) == ReturnCode.Success, Messages(oBaton));
            DataSet oDetails = null;
            Assert.True(oTransmittal.GetTransmittalDetails(iTransId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(0, oDetails.Tables["DOC_DETAILS"].Rows.Count);
            DataTable oLog = Query("SELECT ID, IDOC_ID FROM TRANS_DOC_DET_DEL WHERE TRANS_ID = {0} ORDER BY IDOC_ID", iTransId.ToString());
            Assert.Equal(aiDocIds.OrderBy(i => i).Select(i => i.ToString()), oLog.AsEnumerable().Select(r => r["IDOC_ID"].ToString()));
            Assert.NotEqual(oLog.Rows[0]["ID"].ToString(), oLog.Rows[1]["ID"].ToString());
        }

        /// <summary>
        /// Acknowledge: a transmittal released to a To recipient (TRANS_STATUS 1, RELEASED_ON and RELEASED_BY as Release
        /// writes them; Release itself stops at its right) is distributed: an acknowledgement dated before the release is refused,
        /// one after it is recorded (Biz_Transmittal #1) and read back as Acknowledged.
        /// </summary>
        [Fact]
        public void AReleasedTransmittalIsAcknowledgedByItsRecipient()
        {
            CBaton oBaton = SignedIn(67160);
            Grant(oBaton, CEnumerator.Objects.Transmittal, (int)CEnumerator.Masters.Security.Create);
            CTransmittal oTransmittal = new CTransmittal(ref oBaton);
            DataSet oInput = TransmittalInput(oTransmittal, PutProject(67160), Unique("TR"));
            Query("INSERT INTO ORDER_SETTINGS (ORDER_ID, ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING) SELECT 67160, 0 WHERE NOT EXISTS (SELECT 1 FROM ORDER_SETTINGS WHERE ORDER_ID = 67160) RETURNING ORDER_ID");
            string sPrimary = Unique("PRIMARY");
            Query("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ({0}, {0}) RETURNING USER_ID", sPrimary);
            oInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Add(1, sPrimary, (int)CTransmittal.e_MailUserType.CC_USER, 1);
            oInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Add(1, "ADMIN", (int)CEnumerator.Transmittal.Recipients.To, 1);
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Create, ref oInput) == ReturnCode.Success, Messages(oBaton));
            string sTransId = oInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString();
            Query("UPDATE TRANSMITTAL_MST SET TRANS_STATUS = 1, RELEASED_BY = 'RELEASER', RELEASED_ON = '2026-12-10' WHERE TRANS_ID = {0} RETURNING TRANS_ID", sTransId);
            // The To recipient is kept as TO_CC_DL 0, as the transmittal search reads it (it was 2, WrenchXchange's user group).
            Assert.Equal("0", Scalar("SELECT TO_CC_DL FROM TRANS_TO_CC_DL_DET WHERE TRANS_ID = {0} AND USER_ID = 'ADMIN'", sTransId).ToString());

            DataSet oAck = oTransmittal.GetSchemaAcknowledge();
            oAck.Tables["INPUT_MAIN"].Rows.Add(1, sTransId, "ADMIN", "2026-12-09 10:00:00", "received", "R1");
            Assert.NotEqual(ReturnCode.Success, oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Acknowledge, ref oAck));
            Assert.Contains("before the day it was distributed", Messages(oBaton));
            // Its originator, the login that created it (Biz_Transmittal #3), keeps a file with the acknowledgement; not before it is acknowledged.
            string sFileId = Scalar("SELECT FILE_ID FROM DOC_INFO WHERE IDOC_ID = {0}", PutDocument(oBaton, 67160).ToString()).ToString();
            DataSet oEarly = oTransmittal.GetSchemaManageAcknowledgeAttachment();
            oEarly.Tables["INPUT_MAIN"].Rows.Add(1, sTransId);
            oEarly.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_ADD"].Rows.Add(1, sFileId, "early copy");
            Assert.NotEqual(ReturnCode.Success, oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Acknowledge_Attachment_Manage, ref oEarly));

            oAck = oTransmittal.GetSchemaAcknowledge();
            oAck.Tables["INPUT_MAIN"].Rows.Add(1, sTransId, "ADMIN", "2026-12-11 10:00:00", "received", "R1");
            oAck.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_ADD"].Rows.Add(1, sFileId, "signed copy");
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Acknowledge, ref oAck) == ReturnCode.Success, Messages(oBaton));
            DataSet oDetails = null;
            Assert.True(oTransmittal.GetTransmittalDetails(Convert.ToInt32(sTransId), ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(sFileId + " signed copy", oDetails.Tables["ACKNOWLEDGEMENT_ATTACHMENT"].AsEnumerable().Select(r => r["FILE_ID"] + " " + r["DESCRIPTION"]).Single());
            // Acknowledged is TRANS_STATUS 2, the status the customer workspace update asks of an acknowledged transmittal (CTransmittal.UpdateCustomerWorkSpace).
            Assert.Equal("2", oDetails.Tables["TRANSMITTAL_HEADER"].Rows[0]["TRANS_STATUS"].ToString());
            Assert.Equal("received", Scalar("SELECT ACK_REMARKS FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}", sTransId).ToString());

            // A recipient who did not create it reads it too (MODULE_TRANSMITTAL #5); one neither its creator nor its recipient is refused.
            Query("UPDATE TRANSMITTAL_MST SET CREATED_BY = 'ORIGINATOR' WHERE TRANS_ID = {0} RETURNING TRANS_ID", sTransId);
            Assert.True(oTransmittal.GetTransmittalDetails(Convert.ToInt32(sTransId), ref oDetails) == ReturnCode.Success, Messages(oBaton));
            // Under project security a recipient reads it only once the project is open to him (MODULE_TRANSMITTAL #6: its resource).
            string sViewer = Unique("VIEWER").Replace(' ', '-');
            CBaton oViewer = SignedInAsNewUser(sViewer, 73940, 73940);
            Query("INSERT INTO TRANS_TO_CC_DL_DET (TRANS_ID, USER_ID, TO_CC_DL) VALUES ({0}, {1}, 1) RETURNING TRANS_ID", sTransId, sViewer);
            Query("UPDATE USER_MSTR SET ENABLE_PROJ_SECURITY = 1 WHERE LOGIN_NAME = {0} RETURNING USER_ID", sViewer);
            Assert.NotEqual(ReturnCode.Success, new CTransmittal(ref oViewer).GetTransmittalDetails(Convert.ToInt32(sTransId), ref oDetails));
            Assert.Contains("in a project open to you", Messages(oViewer));
            Query("INSERT INTO ORDER_RESOURCES (ORDER_ID, LOGIN_NAME) VALUES (67160, {0}) RETURNING ORDER_ID", sViewer);
            Assert.True(new CTransmittal(ref oViewer).GetTransmittalDetails(Convert.ToInt32(sTransId), ref oDetails) == ReturnCode.Success, Messages(oViewer));
            Query("DELETE FROM TRANS_TO_CC_DL_DET WHERE TRANS_ID = {0} AND USER_ID = 'ADMIN' RETURNING TRANS_ID", sTransId);
            Assert.NotEqual(ReturnCode.Success, oTransmittal.GetTransmittalDetails(Convert.ToInt32(sTransId), ref oDetails));
            Assert.Contains("you neither created it nor receive it", Messages(oBaton));
            // An attachment request for the acknowledgement that names no transmittal is refused with its message (Biz_Transmittal 2).
            DataSet oAttach = null;
            Assert.Equal(ReturnCode.Success, oTransmittal.GetInputSchema(CEnumerator.Transmittal.Operations.Acknowledge_Attachment_Manage, ref oAttach));
            Assert.NotEqual(ReturnCode.Success, oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Acknowledge_Attachment_Manage, ref oAttach));
            Assert.Contains("The acknowledgement request is incomplete", Messages(oBaton));
            // Another user is refused its files (TransmittalAdmin, no rights field); its originator takes one off (#2).
            oAttach.Tables["INPUT_MAIN"].Rows.Add(1, sTransId);
            oAttach.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_REMOVE"].Rows.Add(1, sFileId);
            Assert.NotEqual(ReturnCode.Success, oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Acknowledge_Attachment_Manage, ref oAttach));
            Assert.Contains("the right TransmittalAdmin", Messages(oBaton));
            Query("UPDATE TRANSMITTAL_MST SET CREATED_BY = 'ADMIN' WHERE TRANS_ID = {0} RETURNING TRANS_ID", sTransId);
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Acknowledge_Attachment_Manage, ref oAttach) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oTransmittal.GetTransmittalDetails(Convert.ToInt32(sTransId), ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Empty(oDetails.Tables["ACKNOWLEDGEMENT_ATTACHMENT"].Rows);
        }

        /// <summary>
        /// ManageTransmitalQueue, document branch (DOCUMENT #1 and #2@CTransmittal.ManageTransmitalQueue): two registered documents that no
        /// workflow drives need no queue entry; a document id not given and an unknown one are refused.
        /// </summary>
        [Fact]
        public void TransmittalQueueTakesOnlyDocumentsAWorkflowDrives()
        {
            CBaton oBaton = SignedIn(61800);
            int iOrderId = PutProject(61800);
            CTransmittal oTransmittal = new CTransmittal(ref oBaton);
            foreach (int iDocId in new[] { PutDocument(oBaton, iOrderId), PutDocument(oBaton, iOrderId) })
            {
                Assert.True(oTransmittal.ManageTransmitalQueue(-1, iDocId, CEnumerator.Objects.DOCUMENT) == ReturnCode.Success, Messages(oBaton));
                Assert.Equal("0", Scalar("SELECT COUNT(*) FROM TRANS_QUEUE WHERE OBJECT_ID = {0}", iDocId.ToString()).ToString());
            }
            Assert.Equal(ReturnCode.Failure, oTransmittal.ManageTransmitalQueue(-1, 0, CEnumerator.Objects.DOCUMENT));
            Assert.Contains("Give the task or document to queue for transmittal.", Messages(oBaton));
            Assert.Equal(ReturnCode.Failure, oTransmittal.ManageTransmitalQueue(-1, 999999999, CEnumerator.Objects.DOCUMENT));
            Assert.Contains("The document to queue for transmittal was not found.", Messages(oBaton));
        }

        /// <summary>
        /// ManageTransmitalQueue for documents a workflow drives: at an active record stage (BIZLOGIC #69@CWorkflow.ValidateCustomProperties; the
        /// first stage of a run started by RUN_ASSIGN, sent from no routing) the routing that reached the stage (WORKFLOW #1@CTransmittal.ManageTransmitalQueue)
        /// is queued for transmittal, one entry per document; a second call for the same stage adds none.
        /// </summary>
        [Fact]
        public void TransmittalQueueTakesTheNextRoutingOfADocumentAtARecordStage()
        {
            CBaton oBaton = SignedIn(66000);
            int iOrderId = PutProject(66000);
            CTransmittal oTransmittal = new CTransmittal(ref oBaton);
            Query("INSERT INTO ORDER_SETTINGS (ORDER_ID, ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING) SELECT {0}, 0 WHERE NOT EXISTS (SELECT 1 FROM ORDER_SETTINGS WHERE ORDER_ID = {0}) RETURNING ORDER_ID", iOrderId.ToString());
            int[] aiDocIds = new[] { 66002, 66004 }.Select(i => WorkflowTests.Started(i, (d, oAdd) => oAdd.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] = iOrderId).Item4).ToArray();
            foreach (int iDocId in aiDocIds)
            {
                string sRun = Scalar("SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0}", iDocId.ToString()).ToString();
                Assert.True(oTransmittal.ManageTransmitalQueue(-1, iDocId, CEnumerator.Objects.DOCUMENT) == ReturnCode.Success, Messages(oBaton));
                DataRow oQueued = Assert.Single(Query("SELECT ROUTING_ID, NEXT_ROUTING_ID, NEXT_STAGE_USER_COUNT, RUN_ID FROM TRANS_QUEUE WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'DOC'", iDocId.ToString()).AsEnumerable());
                Assert.Equal(("", Scalar("SELECT ROUTING_ID FROM WF_RUN_STAGE_STATUS WHERE RUN_ID = {0}", sRun).ToString(), "1", sRun), (oQueued["ROUTING_ID"].ToString(), oQueued["NEXT_ROUTING_ID"].ToString(), oQueued["NEXT_STAGE_USER_COUNT"].ToString(), oQueued["RUN_ID"].ToString()));
                Assert.Equal(ReturnCode.SucceedWithExceptions, oTransmittal.ManageTransmitalQueue(-1, iDocId, CEnumerator.Objects.DOCUMENT));
                Assert.Equal("1", Scalar("SELECT COUNT(*) FROM TRANS_QUEUE WHERE OBJECT_ID = {0}", iDocId.ToString()).ToString());
            }

            // The queued documents are attached from their queue entries (eTransmittal #3), which are marked attached;
            // detaching one (TRANSMITTAL #28/#1004) puts its entry back in the queue.
            Grant(oBaton, CEnumerator.Objects.Transmittal, (int)CEnumerator.Masters.Security.Create);
            DataSet oInput = TransmittalInput(oTransmittal, iOrderId, Unique("TR"));
            oInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"] = (int)CEnumerator.Transmittal.Categories.Manual;
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Create, ref oInput) == ReturnCode.Success, Messages(oBaton));
            int iTransId = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"]);
            Attach(oTransmittal, oBaton, iTransId, aiDocIds);
            DataSet oDetails = null;
            Assert.True(oTransmittal.GetTransmittalDetails(iTransId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(2, oDetails.Tables["DOC_DETAILS"].Rows.Count);
            string sQueue = "SELECT D.QUEUE_ID = Q.QUEUE_ID, Q.STATUS FROM TRANS_DOC_DET D JOIN TRANS_QUEUE Q ON Q.OBJECT_ID = D.IDOC_ID WHERE D.TRANS_ID = {0} ORDER BY D.IDOC_ID";
            Assert.Equal(new[] { "True 2", "True 2" }, Query(sQueue, iTransId.ToString()).AsEnumerable().Select(r => r[0] + " " + r[1]));

            DataSet oDetach = oTransmittal.GetSchemaDetachTransmittalDocs();
            oDetach.Tables["INPUT_MAIN"].Rows.Add(1, iTransId);
            oDetach.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Add(1, aiDocIds[0]);
            Assert.True(oTransmittal.DetachTransmittalDocs(oDetach) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oTransmittal.GetTransmittalDetails(iTransId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(aiDocIds[1].ToString(), oDetails.Tables["DOC_DETAILS"].Rows.Cast<DataRow>().Single()["IDOC_ID"].ToString());
            Assert.Equal("1", Scalar("SELECT STATUS FROM TRANS_QUEUE WHERE OBJECT_ID = {0}", aiDocIds[0].ToString()).ToString());
        }

        /// <summary>
        /// ManageTransmitalQueue, task branch: a document task at an active record stage of its workflow run is queued with
        /// the routing it came from and the routing it is headed for (TASK #5, #1, #3@CTransmittal.ManageTransmitalQueue), once; a task that is no
        /// document task needs none; a task not given and an unknown one are refused. (The run is written here at a record stage, which
        /// StartWorkFlow alone does not reach (it starts a task's run at its first stage, PlanningTests); its stage is active as the run
        /// writes it, STATUS 0.)
        /// </summary>
        [Fact]
        public void TransmittalQueueTakesADocumentTaskAtARecordStage()
        {
            CBaton oBaton = SignedIn(66351);
            CTransmittal oTransmittal = new CTransmittal(ref oBaton);
            foreach (int iTaskId in new[] { 663510, 663511 })
            {
                string sTask = iTaskId.ToString(), sRun = (iTaskId + 1000).ToString(), sSent = (iTaskId + 2000).ToString(), sRecord = (iTaskId + 3000).ToString();
                Query("INSERT INTO WBS_DETAILS (TASK_ID, WBS_ID, TASK_NAME, IS_DOCUMENTTASK, WF_TEAM_ID) VALUES ({0}, 66351, 'Document task', 1, 2) RETURNING TASK_ID", sTask);
                Query("INSERT INTO WF_RUN (RUN_ID, OBJECT_ID, OBJECT_TYPE, WF_TEAM_ID, STATUS) VALUES ({0}, {1}, 'TSK', 2, 0) RETURNING RUN_ID", sRun, sTask);
                Query("INSERT INTO WF_RUN_ROUTING_HISTORY (ROUTING_ID, ROUTING_SUB_ID, RUN_ID, FROM_ROUTING_ID, STATUS) VALUES ({0}, 1, {1}, 0, 1) RETURNING ROUTING_ID", sSent, sRun);
                Query("INSERT INTO WF_RUN_ROUTING_HISTORY (ROUTING_ID, ROUTING_SUB_ID, RUN_ID, FROM_ROUTING_ID, STATUS, GUIDED_UNGUIDED, REQUEST) VALUES ({0}, 1, {1}, {2}, 0, 1, 'Record it') RETURNING ROUTING_ID", sRecord, sRun, sSent);
                Query("INSERT INTO WF_RUN_STAGE_STATUS (ROUTING_ID, RUN_ID, STAGE_ID, STATUS, STAGE_TYPE) VALUES ({0}, {1}, 2, 0, 1) RETURNING ROUTING_ID", sRecord, sRun);

                Assert.True(oTransmittal.ManageTransmitalQueue(iTaskId, 0, CEnumerator.Objects.TASK) == ReturnCode.Success, Messages(oBaton));
                DataTable oQueue = Query("SELECT ROUTING_ID, NEXT_ROUTING_ID, NEXT_STAGE_USER_COUNT, RUN_ID, REQUEST FROM TRANS_QUEUE WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TSK'", sTask);
                Assert.Single(oQueue.Rows);
                Assert.Equal(sSent, oQueue.Rows[0]["ROUTING_ID"].ToString());
                Assert.Equal(sRecord, oQueue.Rows[0]["NEXT_ROUTING_ID"].ToString());
                Assert.Equal("1", oQueue.Rows[0]["NEXT_STAGE_USER_COUNT"].ToString());
                Assert.Equal(sRun, oQueue.Rows[0]["RUN_ID"].ToString());
                Assert.Equal("Record it", oQueue.Rows[0]["REQUEST"].ToString());
                ReturnCode eAgain = oTransmittal.ManageTransmitalQueue(iTaskId, 0, CEnumerator.Objects.TASK);
                Assert.Equal(ReturnCode.SucceedWithExceptions, eAgain);
                Assert.NotEqual(ReturnCode.Success, eAgain); // "already queued" is not "created now"
            }
            Query("INSERT INTO WBS_DETAILS (TASK_ID, WBS_ID, TASK_NAME, IS_DOCUMENTTASK, WF_TEAM_ID) VALUES (663512, 66351, 'Plain task', 0, 2) RETURNING TASK_ID");
            Assert.True(oTransmittal.ManageTransmitalQueue(663512, 0, CEnumerator.Objects.TASK) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM TRANS_QUEUE WHERE OBJECT_ID = 663512").ToString());
            Assert.Equal(ReturnCode.Failure, oTransmittal.ManageTransmitalQueue(0, 0, CEnumerator.Objects.TASK));
            Assert.Equal(ReturnCode.Failure, oTransmittal.ManageTransmitalQueue(999999999, 0, CEnumerator.Objects.TASK));
            Assert.Contains("The task to queue for transmittal was not found.", Messages(oBaton));
        }

        /// <summary>
        /// Release: a transmittal with no documents is refused; one holding a registered document has its documents read
        /// with their files (TRANSMITTAL #7@CTransmittal.ValidateRelease) and is released with the release right, read back by GetTransmittalDetails.
        /// </summary>
        [Fact]
        public void ReleaseChecksTheDocumentsOfTheTransmittal()
        {
            int iTransId = CreatedTransmittal(66350, out CBaton oBaton, out CTransmittal oTransmittal, out int iOrderId);
            Assert.NotEqual(ReturnCode.Success, Release(oTransmittal, iTransId, DateTime.Today));
            Assert.Contains("The transmittal has no documents to release.", Messages(oBaton));

            int iDocId = PutDocument(oBaton, iOrderId);
            Attach(oTransmittal, oBaton, iTransId, iDocId);
            // A release dated before the transmittal was created is refused (TRANSMITTAL 35@CTransmittal.ValidateRelease).
            Assert.NotEqual(ReturnCode.Success, Release(oTransmittal, iTransId, DateTime.Today.AddDays(-3)));
            Assert.Contains("The release date cannot be earlier than the date the transmittal was created.", Messages(oBaton));
            Assert.Equal("0", Scalar("SELECT TRANS_STATUS FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}", iTransId.ToString()).ToString());
            // A document whose file is still being uploaded is refused (TRANSMITTAL 116@CTransmittal.ValidateRelease).
            Query("UPDATE FILE_INDEX SET UPLOAD_STATUS = {0}::int WHERE FILE_ID = (SELECT FILE_ID FROM DOC_INFO WHERE IDOC_ID = {1}::int) RETURNING FILE_ID",
                ((int)CEnumerator.Document.UploadStatus.Incomplete).ToString(), iDocId.ToString());
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, Release(oTransmittal, iTransId, DateTime.Today));
            Assert.Contains("The file of a document has not been uploaded completely.", Messages(oBaton));
            Query("UPDATE FILE_INDEX SET UPLOAD_STATUS = {0}::int WHERE FILE_ID = (SELECT FILE_ID FROM DOC_INFO WHERE IDOC_ID = {1}::int) RETURNING FILE_ID",
                ((int)CEnumerator.Document.UploadStatus.Complete).ToString(), iDocId.ToString());
            // With the release right of the transmittal type (RELEASE_PUBLIC, a transmittal of current revisions) it is released: the
            // document's file is found and checked (#7@CTransmittal.ValidateRelease reads it from DOC_INFO), the type's setting for revisions sent
            // before is read (#18@CTransmittal.ValidateRelease, QMS #2) and the documents' user revisions (QMS #6, InnovaDocs #3).
            Grant(oBaton, CEnumerator.Objects.Transmittal, (int)CEnumerator.Masters.Security.Release);
            oBaton.Messages.Clear();
            Assert.True(Release(oTransmittal, iTransId, DateTime.Today) == ReturnCode.Success, Messages(oBaton));
            DataSet oDetails = null;
            Assert.True(oTransmittal.GetTransmittalDetails(iTransId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("1", oDetails.Tables["TRANSMITTAL_HEADER"].Rows[0]["TRANS_STATUS"].ToString());
        }

        #endregion

        #region Review packages

        /// <summary>A package input as CreatePackage reads it: the header, no documents, one reviewer, no transmittal users.</summary>
        private static DataSet PackageInput(CPackage oPackage, int iOrderId, string sNumber, string sDueOn)
        {
            DataSet oInput = new DataSet();
            DataTable oMain = oInput.Tables.Add("INPUT_MAIN");
            foreach (string sColumn in new[] { "PROCESS_ID", "PACKAGE_NUMBER", "PACKAGE_CATEGORY", "DESCRIPTION", "ORDER_ID", "PACKAGE_TYPE", "LEAD_REVIEWER",
                "COMPLETION_DUE_ON", "APPROVAL_DUE_ON", "TRANS_CATEGORY", "TRANS_TYPE", "LCS_CODE", "TRANS_DESCRIPTION", "TRANS_REAMARKS" })
            {
                oMain.Columns.Add(sColumn);
            }
            oMain.Rows.Add("1", sNumber, "1", "Package " + sNumber, iOrderId.ToString(), "TRA", "ADMIN", sDueOn, sDueOn, "1", "TRA", "", "", "");
            // The documents as the attach (and so the create's schema) types them: the create merges them into the attach's input.
            DataSet oAttach = oPackage.GetSchemaAttachPackageDocs();
            DataTable oDocs = oAttach.Tables["INPUT_PACKAGE_DOC_ADD"];
            oAttach.Tables.Remove(oDocs);
            oInput.Tables.Add(oDocs);
            DataTable oUsers = oInput.Tables.Add("INPUT_PACKAGE_USERS_ADD");
            foreach (string sColumn in new[] { "PROCESS_ID", "LOGIN_NAME", "TYPE", "SEQUENCE", "PLAN_FINISH_DATE" })
            {
                oUsers.Columns.Add(sColumn);
            }
            oUsers.Rows.Add("1", "ADMIN", "2", "1", sDueOn);
            DataTable oTrans = oInput.Tables.Add("INPUT_TRANS_USERS");
            foreach (string sColumn in new[] { "PROCESS_ID", "LOGIN_NAME", "TYPE" })
            {
                oTrans.Columns.Add(sColumn);
            }
            return oInput;
        }

        /// <summary>
        /// Two review packages are created on a project (with the Create right on package objects granted at master level),
        /// each with its users and log; a repeated package number is refused.
        /// </summary>
        [Fact]
        public void PackagesCreatedAreReadBack()
        {
            CBaton oBaton = SignedIn(66010);
            Grant(oBaton, CEnumerator.Objects.Package, (int)CEnumerator.Masters.Security.Create);
            int iOrderId = PutProject(66010);
            Query("INSERT INTO ORDER_SETTINGS (ORDER_ID, ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING) SELECT {0}, 0 WHERE NOT EXISTS (SELECT 1 FROM ORDER_SETTINGS WHERE ORDER_ID = {0}) RETURNING ORDER_ID", iOrderId.ToString());
            CPackage oPackage = new CPackage(ref oBaton);
            string sDueOn = DateTime.Today.AddDays(10).ToString("yyyy-MM-dd");
            // The package numbers are ones the number generator gave out for packages.
            List<string> oNumbers = new List<string> { GeneratedNumber(oBaton, Package), GeneratedNumber(oBaton, Package) };
            // The first carries an approved document of the project (its attach: IDOC #1, BIZLOGIC_PRJ #1, PackageMgmt #2).
            int iDocId = ApprovedDocument(oBaton, iOrderId), iOtherDocId = ApprovedDocument(oBaton, iOrderId);
            foreach (string sNumber in oNumbers)
            {
                DataSet oInput = PackageInput(oPackage, iOrderId, sNumber, sDueOn);
                if (sNumber == oNumbers[0])
                {
                    oInput.Tables["INPUT_PACKAGE_DOC_ADD"].Rows.Add(1, iDocId, 0, 0);
                    oInput.Tables["INPUT_PACKAGE_DOC_ADD"].Rows.Add(2, iOtherDocId, 0, 0);
                }
                Assert.True(oPackage.CreatePackage(ref oInput) == ReturnCode.Success, Messages(oBaton));
                string sPackageId = oInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString();
                Assert.Equal(sNumber, Scalar("SELECT PACKAGE_NUMBER FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}", sPackageId).ToString());
                // The initiator and the reviewer given are the package's users; the creation is logged.
                Assert.Equal("2", Scalar("SELECT COUNT(*) FROM PACKAGE_USERS_HISTORY WHERE PACKAGE_ID = {0}", sPackageId).ToString());
                Assert.Equal("1", Scalar("SELECT COUNT(*) FROM PACKAGE_OPERATION_LOG WHERE PACKAGE_ID = {0}", sPackageId).ToString());
            }
            Assert.Equal("2", Scalar("SELECT COUNT(*) FROM PACKAGE_HDR WHERE ORDER_ID = {0} AND PACKAGE_NUMBER IN ({1}, {2})", iOrderId.ToString(), oNumbers[0], oNumbers[1]).ToString());

            // A package number already taken is refused.
            DataSet oRepeat = PackageInput(oPackage, iOrderId, oNumbers[0], sDueOn);
            Assert.NotEqual(ReturnCode.Success, oPackage.CreatePackage(ref oRepeat));
            Assert.Contains("The package number is already used by another package.", Messages(oBaton));
            Assert.Equal("1", Scalar("SELECT COUNT(*) FROM PACKAGE_HDR WHERE PACKAGE_NUMBER = {0}", oNumbers[0]).ToString());
            // So is a user planned to finish after the package's completion date (CPackage 51).
            string sLate = GeneratedNumber(oBaton, Package);
            DataSet oLate = PackageInput(oPackage, iOrderId, sLate, sDueOn);
            oLate.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[0]["PLAN_FINISH_DATE"] = DateTime.Today.AddDays(20).ToString("yyyy-MM-dd");
            Assert.NotEqual(ReturnCode.Success, oPackage.CreatePackage(ref oLate));
            Assert.Contains("A package user's planned finish date is later than the package's completion date.", Messages(oBaton));
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM PACKAGE_HDR WHERE PACKAGE_NUMBER = {0}", sLate).ToString());
            // And a package due before today (PackageMgmt 157).
            oLate = PackageInput(oPackage, iOrderId, sLate, DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
            Assert.NotEqual(ReturnCode.Success, oPackage.CreatePackage(ref oLate));
            Assert.Contains("The completion due date of the package cannot be earlier than today.", Messages(oBaton));
            // One whose document its own attach refuses (one in another package already) is rolled back, not kept.
            oLate = PackageInput(oPackage, iOrderId, sLate, sDueOn);
            oLate.Tables["INPUT_PACKAGE_DOC_ADD"].Rows.Add(1, iDocId, 0, 0);
            Assert.NotEqual(ReturnCode.Success, oPackage.CreatePackage(ref oLate));
            Assert.Contains("A document given for the package is already in another package.", Messages(oBaton));
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM PACKAGE_HDR WHERE PACKAGE_NUMBER = {0}", sLate).ToString());

            // A package just created is not closed, so it cannot be completed; its creator has not accepted it, so cannot respond
            // on its documents (GET_PACKAGE_DETAILS, PACKAGE #4@Package.ValidateApi).
            string sFirstId = Scalar("SELECT PACKAGE_ID FROM PACKAGE_HDR WHERE PACKAGE_NUMBER = {0}", oNumbers[0]).ToString();
            DataSet oComplete = oPackage.GetSchemaCompletePackage();
            oComplete.Tables["INPUT_MAIN"].Rows.Add(1, int.Parse(sFirstId));
            Assert.NotEqual(ReturnCode.Success, oPackage.CompletePackage(ref oComplete));
            Assert.Contains("Only a closed package can be completed.", Messages(oBaton));
            DataSet oResponse = oPackage.GetSchemaManagePackageDocsResponse();
            oResponse.Tables["INPUT_MAIN"].Rows.Add(1, int.Parse(sFirstId), 1);
            oResponse.Tables["INPUT_RESPONSE"].Rows.Add(1, 1, "A", "ok");
            Assert.NotEqual(ReturnCode.Success, oPackage.ManagePackageDocsResponse(ref oResponse));
            Assert.Contains("You are not a user of this package who has accepted it.", Messages(oBaton));

            // A package just created is registered: it is read back with its documents (GetPackageDetails, PACKAGE #3/#4@CPackage.GetPackageDetails).
            DataSet oDetails = null;
            List<CEnumerator.Package.Properties> oRead = new List<CEnumerator.Package.Properties> { CEnumerator.Package.Properties.Header, CEnumerator.Package.Properties.Documents };
            Assert.True(oPackage.GetPackageDetails(int.Parse(sFirstId), ref oDetails, oRead) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(((int)CEnumerator.Package.Status.Registered).ToString(), oDetails.Tables["PACKAGE_HEADER"].Rows[0]["STATUS"].ToString());
            Assert.Equal(2, oDetails.Tables["DOCUMENTS"].Rows.Count);
            // A document is detached while it is registered (WCBIZLOGIC #2011/#2010) and read back gone; an unknown package is refused.
            DataSet oDetach = oPackage.GetSchemaDetachPackageDocs();
            oDetach.Tables["INPUT_MAIN"].Rows.Add("1", "999999");
            oDetach.Tables["INPUT_PACKAGE_DOC_REMOVE"].Rows.Add("1", iOtherDocId.ToString());
            Assert.NotEqual(ReturnCode.Success, oPackage.DetachPackageDocs(oDetach));
            Assert.Contains("The package was not found.", Messages(oBaton));
            oDetach.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"] = sFirstId;
            Assert.True(oPackage.DetachPackageDocs(oDetach) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oPackage.GetPackageDetails(int.Parse(sFirstId), ref oDetails, oRead) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(iDocId.ToString(), oDetails.Tables["DOCUMENTS"].Rows.Cast<DataRow>().Single()["IDOC_ID"].ToString());

            // It is submitted only with the Submit right on package objects (CAN_SUBMIT, CSecurity.GetSecurityAccessFields), granted by ManageSecurity.
            DataSet oSubmit = oPackage.GetSchemaSubmitPackage();
            oSubmit.Tables["INPUT_MAIN"].Rows.Add("1", sFirstId);
            Assert.NotEqual(ReturnCode.Success, oPackage.SubmitPackage(ref oSubmit));
            Assert.Contains("the right to submit", Messages(oBaton));
            Grant(oBaton, CEnumerator.Objects.Package, (int)CEnumerator.Masters.Security.Submit);
            oBaton.Messages.Clear();
            // Its reviewer is mailed its document list (SendPackageMail's T-SQL names [Sl.No], ... are quoted identifiers), an internal mail.
            Assert.True(oPackage.SubmitPackage(ref oSubmit) == ReturnCode.Success, Messages(oBaton));
            string sMail = "SELECT R.MAIL_TO || ': ' || B.SUBJECT || B.MESSAGE FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID WHERE B.MAIL_ID = {0}::int";
            string sDocument = "<td>1</td><td>" + oDetails.Tables["DOCUMENTS"].Rows[0]["DOC_NO"] + "</td>";
            Assert.Matches("(?s)^ADMIN: On .*, Package Number " + oNumbers[0] + " is submitted to you for review\\..*" + sDocument, Scalar(sMail, oSubmit.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"].ToString()).ToString());
            Assert.True(oPackage.GetPackageDetails(int.Parse(sFirstId), ref oDetails, oRead) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(((int)CEnumerator.Package.Status.Submitted).ToString(), oDetails.Tables["PACKAGE_HEADER"].Rows[0]["STATUS"].ToString());
            // Submitted, it is not submitted again, and its documents stay.
            Assert.NotEqual(ReturnCode.Success, oPackage.SubmitPackage(ref oSubmit));
            Assert.Contains("Only a registered package or one sent back for changes can be submitted.", Messages(oBaton));
            Assert.NotEqual(ReturnCode.Success, oPackage.DetachPackageDocs(oDetach));
            Assert.Contains("Documents can be detached only from a registered package.", Messages(oBaton));

            // An approval that names no package is refused (PACKAGE 3@CPackage.ApprovePackage).
            DataSet oApprove = oPackage.GetSchemaApprovePackage();
            Assert.NotEqual(ReturnCode.Success, oPackage.ApprovePackage(ref oApprove));
            Assert.Contains("Give the package to approve.", Messages(oBaton));
            // One whose row gives no package id stops at its input check, and seeks no package.
            oBaton.Messages.Clear();
            oApprove = oPackage.GetSchemaApprovePackage();
            oApprove.Tables["INPUT_MAIN"].Rows.Add(1, DBNull.Value);
            Assert.NotEqual(ReturnCode.Success, oPackage.ApprovePackage(ref oApprove));
            Assert.Equal("Column PACKAGE_ID of input table INPUT_MAIN has no value in row 1.", Messages(oBaton));
            // Its reviewer approves it: the submit put the reviewers' rows due, the approval records his result and makes it live
            // (PackageStatus.Approved, Package.Status.LIVE), read back by GetPackageDetails; approved, his row is done and it is not approved again.
            oBaton.Messages.Clear();
            oApprove.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"] = int.Parse(sFirstId);
            Assert.True(oPackage.ApprovePackage(ref oApprove) == ReturnCode.Success, Messages(oBaton));
            // Its reviewers from his turn on are mailed it with its document list (SendPackageMail's reply).
            Assert.Matches("(?s)^ADMIN: On .*, Package Number " + oNumbers[0] + " is submitted to you for review\\..*" + sDocument, Scalar(sMail, oApprove.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"].ToString()).ToString());
            Assert.True(oPackage.GetPackageDetails(int.Parse(sFirstId), ref oDetails, oRead) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(((int)CEnumerator.Package.Status.LIVE).ToString(), oDetails.Tables["PACKAGE_HEADER"].Rows[0]["STATUS"].ToString());
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oPackage.ApprovePackage(ref oApprove));
            Assert.Contains("You are not an active user of this package.", Messages(oBaton));
            // Live, its reviewer responds on its document from his row (PACKAGE_SUB_ID, as APPROVERS lists it): a brief to others is refused
            // for a packaging package (PACKAGE 37); the complete response is recorded (BIZLOGIC_COMMON__Package #1013/#1006) and, the last one
            // due (PACKAGE #2), closes the package; both read back by GetPackageDetails.
            Assert.True(oPackage.GetPackageDetails(int.Parse(sFirstId), ref oDetails, new List<CEnumerator.Package.Properties> { CEnumerator.Package.Properties.Approvers }) == ReturnCode.Success, Messages(oBaton));
            oResponse = oPackage.GetSchemaManagePackageDocsResponse();
            oResponse.Tables["INPUT_MAIN"].Rows.Add(1, int.Parse(sFirstId), oDetails.Tables["APPROVERS"].Rows.Cast<DataRow>().Single(r => r["LOGIN_NAME"].ToString() == "ADMIN")["PACKAGE_SUB_ID"]);
            oResponse.Tables["INPUT_RESPONSE"].Rows.Add(1, iDocId, ((int)CEnumerator.Package.DocResponse.BRIEF_TO_OTHERS).ToString(), "brief");
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oPackage.ManagePackageDocsResponse(ref oResponse));
            Assert.Equal("A brief to others is not a response a packaging package takes.", Messages(oBaton));
            oBaton.Messages.Clear();
            oResponse.Tables["INPUT_RESPONSE"].Rows[0]["RESPONSE"] = ((int)CEnumerator.Package.DocResponse.COMPLETE).ToString();
            oResponse.Tables["INPUT_RESPONSE"].Rows[0]["COMMENTS"] = "complete";
            Assert.True(oPackage.ManagePackageDocsResponse(ref oResponse) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oPackage.GetPackageDetails(int.Parse(sFirstId), ref oDetails, oRead) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(((int)CEnumerator.Package.Status.CLOSED).ToString(), oDetails.Tables["PACKAGE_HEADER"].Rows[0]["STATUS"].ToString());
            Assert.Equal(new[] { ((int)CEnumerator.Package.DocResponse.COMPLETE).ToString(), "complete" }, new[] { oDetails.Tables["DOCUMENTS"].Rows[0]["RESPONSE"].ToString(), oDetails.Tables["DOCUMENTS"].Rows[0]["COMMENTS"].ToString() });
            // Closed, it is completed once its documents are sent on a transmittal (PACKAGE #3/#1@Package.ValidateApi): refused before (PACKAGE 36).
            Assert.NotEqual(ReturnCode.Success, oPackage.CompletePackage(ref oComplete));
            Assert.Contains("The closed package's documents have not been sent on a transmittal since it was closed.", Messages(oBaton));
            Grant(oBaton, CEnumerator.Objects.Transmittal, (int)CEnumerator.Masters.Security.Create);
            CTransmittal oTransmittal = new CTransmittal(ref oBaton);
            DataSet oTrans = TransmittalInput(oTransmittal, iOrderId, Unique("TR"));
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Create, ref oTrans) == ReturnCode.Success, Messages(oBaton));
            Attach(oTransmittal, oBaton, Convert.ToInt32(oTrans.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"]), iDocId);
            oBaton.Messages.Clear();
            Assert.True(oPackage.CompletePackage(ref oComplete) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oPackage.GetPackageDetails(int.Parse(sFirstId), ref oDetails, oRead) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { "ADMIN", oTrans.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString() }, new[] { oDetails.Tables["PACKAGE_HEADER"].Rows[0]["COMPLETED_BY"].ToString(), oDetails.Tables["PACKAGE_HEADER"].Rows[0]["TRANS_ID"].ToString() });
            // An unknown package is not deleted.
            DataSet oDelete = oPackage.GetSchemaDeletePackage();
            oDelete.Tables["INPUT_MAIN"].Rows.Add("1", "999999");
            Assert.NotEqual(ReturnCode.Success, oPackage.DeletePackage(ref oDelete));
            Assert.Contains("The package was not found.", Messages(oBaton));
            // A user who is not the administrator may delete only a draft package (PACKAGE 24, which had no text).
            CBaton oOther = SignedInAsNewUser(Unique("PKG").Replace(' ', '-'), 73421, 73421);
            oDelete = oPackage.GetSchemaDeletePackage();
            oDelete.Tables["INPUT_MAIN"].Rows.Add("1", sFirstId);
            Assert.NotEqual(ReturnCode.Success, new CPackage(ref oOther).DeletePackage(ref oDelete));
            Assert.Equal("Only the administrator can delete a package that is not a draft.", Messages(oOther));
            Assert.Equal(((int)CEnumerator.Package.Status.CLOSED).ToString(), Scalar("SELECT STATUS FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}", sFirstId).ToString());
            // Its creation, its submission, its approval and its completion are logged.
            Assert.Equal("4", Scalar("SELECT COUNT(*) FROM PACKAGE_OPERATION_LOG WHERE PACKAGE_ID = {0}", sFirstId).ToString());
            // The administrator deletes it (Package_Update #2001-#2007: its documents, users, transmittal users, log and header); the second stays.
            oBaton.Messages.Clear();
            Assert.True(oPackage.DeletePackage(ref oDelete) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("0", Scalar("SELECT (SELECT COUNT(*) FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}::int) + (SELECT COUNT(*) FROM PACKAGE_USERS_HISTORY WHERE PACKAGE_ID = {0}::int) + (SELECT COUNT(*) FROM PACKAGE_OPERATION_LOG WHERE PACKAGE_ID = {0}::int)", sFirstId).ToString());
            Assert.Equal("1", Scalar("SELECT COUNT(*) FROM PACKAGE_HDR WHERE PACKAGE_NUMBER = {0}", oNumbers[1]).ToString());
            // The second is in its creator's workspace, among the packages no other user is assigned to (PACKAGE #10/#11@CPackage.GetPackageDetails), the deleted one
            // not; nothing was rejected (#1) and none is submitted (#8).
            DataSet oWorkspace = oPackage.GetPackageWorkspace("ADMIN", CEnumerator.Package.WorkStatus.UnassignedWork, "PACKAGE_ID, PACKAGE_NUMBER, CREATED_BY", 1, 1000, 1);
            List<string> oListed = oWorkspace.Tables[0].Rows.Cast<DataRow>().Select(r => r["PACKAGE_NUMBER"].ToString()).ToList();
            Assert.Contains(oNumbers[1], oListed);
            Assert.DoesNotContain(oNumbers[0], oListed);
            Assert.Equal(oListed.Count.ToString(), oWorkspace.Tables[1].Rows[0]["TOTAL_COUNT"].ToString());
            oWorkspace = oPackage.GetPackageWorkspace("ADMIN", CEnumerator.Package.WorkStatus.FailedWork, "", 0, 0, 1);
            Assert.Empty(oWorkspace.Tables[0].Rows.Cast<DataRow>().Where(r => r["PACKAGE_NUMBER"].ToString() == oNumbers[1]));
            Assert.Equal(oWorkspace.Tables[0].Rows.Count.ToString(), oWorkspace.Tables[1].Rows[0]["TOTAL_COUNT"].ToString());
            Assert.Empty(oPackage.GetPackageWorkspace("ADMIN", CEnumerator.Package.WorkStatus.UnapprovedPackages, "", 0, 0).Tables[0].Rows.Cast<DataRow>().Where(r => r["PACKAGE_NUMBER"].ToString() == oNumbers[1]));
            Assert.Equal("Give a valid login name or package.", Assert.ThrowsAny<Exception>(() => oPackage.GetPackageWorkspace("", CEnumerator.Package.WorkStatus.UnassignedWork, "", 0, 0)).Message);
        }

        /// <summary>
        /// UpdatePackage asks the package's Modify right, its Edit right on package objects: refused without it; with it
        /// the description of a package is updated and read back.
        /// </summary>
        [Fact]
        public void APackageIsUpdatedWithItsEditRight()
        {
            CBaton oBaton = SignedIn(67622);
            Grant(oBaton, CEnumerator.Objects.Package, (int)CEnumerator.Masters.Security.Create);
            Query("UPDATE SECURITY_RIGHTS SET CAN_EDIT = 0 WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0}::int AND LOGIN_NAME = 'ADMIN' RETURNING RELATED_ID", ((int)CEnumerator.Objects.Package).ToString());
            int iOrderId = PutProject(67622);
            Query("INSERT INTO ORDER_SETTINGS (ORDER_ID, ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING) SELECT {0}, 0 WHERE NOT EXISTS (SELECT 1 FROM ORDER_SETTINGS WHERE ORDER_ID = {0}) RETURNING ORDER_ID", iOrderId.ToString());
            CPackage oPackage = new CPackage(ref oBaton);
            string sDueOn = DateTime.Today.AddDays(10).ToString("yyyy-MM-dd");
            string sNumber = GeneratedNumber(oBaton, Package);
            DataSet oInput = PackageInput(oPackage, iOrderId, sNumber, sDueOn);
            // The lead reviewer is a user other than the initiator.
            Query("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) SELECT 'PKG.LEAD', 'Lead reviewer' WHERE NOT EXISTS (SELECT 1 FROM USER_MSTR WHERE LOGIN_NAME = 'PKG.LEAD') RETURNING USER_ID");
            oInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"] = "PKG.LEAD";
            oInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[0]["LOGIN_NAME"] = "PKG.LEAD";
            // The initiator is also a Lead user: its own row's TYPE had Lead's 1, so every update threw on the two rows.
            oInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows.Add("1", "ADMIN", ((int)CEnumerator.Package.Allocation.Lead).ToString(), "1", sDueOn);
            Assert.True(oPackage.CreatePackage(ref oInput) == ReturnCode.Success, Messages(oBaton));
            string sId = oInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString();

            DataSet oUpdate = oPackage.GetSchemaUpdatePackage();
            DataRow oMain = oUpdate.Tables["INPUT_MAIN"].NewRow();
            oMain["PROCESS_ID"] = "1";
            oMain["PACKAGE_ID"] = sId;
            oMain["DESCRIPTION"] = "Updated " + sNumber;
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(oMain);
            Assert.NotEqual(ReturnCode.Success, oPackage.UpdatePackage(oUpdate));
            Assert.Contains("the right to edit", Messages(oBaton));
            Grant(oBaton, CEnumerator.Objects.Package, (int)CEnumerator.Masters.Security.Edit);
            // The package's initiator cannot be made its lead reviewer (PackageMgmt 137).
            oUpdate.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"] = "ADMIN";
            Assert.NotEqual(ReturnCode.Success, oPackage.UpdatePackage(oUpdate));
            Assert.Contains("The lead reviewer cannot be the initiator of the package.", Messages(oBaton));
            oUpdate.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"] = DBNull.Value;
            Assert.True(oPackage.UpdatePackage(oUpdate) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Updated " + sNumber, Scalar("SELECT DESCRIPTION FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}", sId).ToString());
            // One whose documents its own attach refuses (a document that does not exist) is rolled back: the description stays.
            oUpdate.Tables["INPUT_MAIN"].Rows[0]["DESCRIPTION"] = "Again " + sNumber;
            oUpdate.Tables["INPUT_PACKAGE_DOC_ADD"].Rows.Add(1, 999999, 0, 0);
            Assert.NotEqual(ReturnCode.Success, oPackage.UpdatePackage(oUpdate));
            Assert.Contains("A document given for the package does not exist.", Messages(oBaton));
            Assert.Equal("Updated " + sNumber, Scalar("SELECT DESCRIPTION FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}", sId).ToString());
        }

        /// <summary>A package whose transmittal users name a login that is no user is refused with its message and not created.</summary>
        [Fact]
        public void APackageNamingAnUnknownTransmittalUserIsRefused()
        {
            CBaton oBaton = SignedIn(93703);
            Grant(oBaton, CEnumerator.Objects.Package, (int)CEnumerator.Masters.Security.Create);
            int iOrderId = PutProject(93703);
            Query("INSERT INTO ORDER_SETTINGS (ORDER_ID, ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING) SELECT {0}, 0 WHERE NOT EXISTS (SELECT 1 FROM ORDER_SETTINGS WHERE ORDER_ID = {0}) RETURNING ORDER_ID", iOrderId.ToString());
            CPackage oPackage = new CPackage(ref oBaton);
            string sNumber = GeneratedNumber(oBaton, Package);
            DataSet oInput = PackageInput(oPackage, iOrderId, sNumber, DateTime.Today.AddDays(10).ToString("yyyy-MM-dd"));
            // Its transmittal users as the create schema types them.
            oInput.Tables.Remove("INPUT_TRANS_USERS");
            oInput.Tables.Add(oPackage.GetSchemaCreatePackage().Tables["INPUT_TRANS_USERS"].Copy());
            oInput.Tables["INPUT_TRANS_USERS"].Rows.Add(1, "NO.SUCH.USER", 1);
            Assert.NotEqual(ReturnCode.Success, oPackage.CreatePackage(ref oInput));
            Assert.Contains("A transmittal user named is not a valid user.", Messages(oBaton));
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM PACKAGE_HDR WHERE PACKAGE_NUMBER = {0}", sNumber).ToString());
        }

        #endregion

        #region Search

        /// <summary>The input of a direct document search (CSearch.Search) by one criterion of the given criteria table.</summary>
        internal static DataSet DocumentSearchInput(CSearch oSearch, string sCriteriaTable, string sField, string sValue)
        {
            DataSet oInput = oSearch.GetSchemaSearch(CEnumerator.Search.SearchableObject.DOCUMENT);
            // The schema holds the keyword, content and personal-folder tables only for a mail-folder search; the
            // document search reads them all, so the caller hands them on empty.
            oInput.Tables.Add("INPUT_KEYWORD_SERACH_CRITERIA_DETAILS").Columns.AddRange(new[] { new DataColumn("PROCESS_ID"), new DataColumn("VALUE") });
            oInput.Tables.Add("INPUT_CONTENT_SEARCH_CRITERIA_DETAILS").Columns.AddRange(new[] { new DataColumn("PROCESS_ID"), new DataColumn("VALUE") });
            oInput.Tables.Add("INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS").Columns.AddRange(new[] { new DataColumn("PROCESS_ID"), new DataColumn("FOLDER_ID") });
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", "100", "1", "");
            oInput.Tables[sCriteriaTable].Rows.Add("1", sField, sValue, ((int)CEnumerator.Search.Operator.oEquals).ToString(), DBNull.Value);
            return oInput;
        }

        /// <summary>
        /// A document search by criteria (CSearch.Search, direct, DOC_NO equal to a value) finds the document
        /// registered with that number and not the other one registered beside it; a criterion without a value is
        /// refused; a branch search reads the branch criteria.
        /// </summary>
        [Fact]
        public void ADocumentSearchByCriteriaFindsTheDocumentsRegisteredWithIt()
        {
            CBaton oBaton = SignedIn(60400);
            int iOrderId = PutProject(60400);
            int iFirst = PutDocument(oBaton, iOrderId);
            int iSecond = PutDocument(oBaton, iOrderId);
            string sFirstNo = Scalar("SELECT DOC_NO FROM DOC_INFO WHERE IDOC_ID = {0}", iFirst.ToString()).ToString();

            CSearch oSearch = new CSearch(ref oBaton);
            DataSet oInput = DocumentSearchInput(oSearch, "INPUT_CRITERIA_DETAILS", "DOC_NO", sFirstNo);
            DataSet oResults = null;
            Assert.True(oSearch.Search(oInput, CEnumerator.Search.SearchableObject.DOCUMENT, ref oResults, "", CEnumerator.Search.SearchResultMode.Results,
                CEnumerator.Search.SearchType.Direct) == ReturnCode.Success, Messages(oBaton));
            List<string> oFound = oResults.Tables["SEARCH_RESULT"].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()).ToList();
            Assert.Contains(iFirst.ToString(), oFound);
            Assert.DoesNotContain(iSecond.ToString(), oFound);
            // So does one by Title, the description AddDocument wrote.
            Assert.True(oSearch.Search(DocumentSearchInput(oSearch, "INPUT_CRITERIA_DETAILS", "DOC_DESCRIPTION", "Description of " + sFirstNo), CEnumerator.Search.SearchableObject.DOCUMENT,
                ref oResults, "", CEnumerator.Search.SearchResultMode.Results, CEnumerator.Search.SearchType.Direct) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { iFirst.ToString() }, oResults.Tables["SEARCH_RESULT"].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()));
            // By Folder (GENEALOGY_STRING, no operator: DocumentControl #1) it finds the documents of the levels under a level (a level with levels
            // under it holds none), not those of its sibling, whose string begins with the level's, nor one deleted (DeleteDocument).
            // (Under a documents root of its own: the seeded one holds documents, so no level is added below it.)
            Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (604000, 0, 1, 'D60400', 'Documents', 'D60400') ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            string sCode = "F_" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            CGenealogy oGenealogy = new CGenealogy(ref oBaton);
            Wrench_DataContract.Genealogy.Genealogy oLevel = new Wrench_DataContract.Genealogy.Genealogy { PARENT_GENO_KEY = 604000, LEVEL_CODE = sCode, LEVEL_DESCRIPTION = "Searched" };
            Wrench_DataContract.Genealogy.Genealogy oUnder = new Wrench_DataContract.Genealogy.Genealogy { LEVEL_CODE = "SUB", LEVEL_DESCRIPTION = "Under" };
            Wrench_DataContract.Genealogy.Genealogy oSibling = new Wrench_DataContract.Genealogy.Genealogy { PARENT_GENO_KEY = 604000, LEVEL_CODE = sCode + "X", LEVEL_DESCRIPTION = "Sibling" };
            Assert.True(oGenealogy.CreateGenealogy(oLevel, false) == ReturnCode.Success && oGenealogy.CreateGenealogy(oSibling, false) == ReturnCode.Success, Messages(oBaton));
            oUnder.PARENT_GENO_KEY = oLevel.GENO_KEY;
            Assert.True(oGenealogy.CreateGenealogy(oUnder, false) == ReturnCode.Success, Messages(oBaton));
            string sUnder = PutDocument(oBaton, iOrderId, null, oUnder.GENO_KEY.Value).ToString();
            PutDocument(oBaton, iOrderId, null, oSibling.GENO_KEY.Value);
            GrantOnNode(oBaton, oUnder.GENO_KEY.Value, "ADMIN", (int)CEnumerator.Document.Security.Delete);
            DataSet oDeleted = new CDocument(ref oBaton).GetSchemaDeleteDocument();
            oDeleted.Tables["INPUT_MAIN"].Rows.Add(1, PutDocument(oBaton, iOrderId, null, oUnder.GENO_KEY.Value), -1);
            Assert.True(new CDocument(ref oBaton).DeleteDocument(oDeleted) == ReturnCode.Success, Messages(oBaton));
            DataSet oFolder = DocumentSearchInput(oSearch, "INPUT_CRITERIA_DETAILS", "GENEALOGY_STRING", "D60400" + sCode);
            oFolder.Tables["INPUT_CRITERIA_DETAILS"].Rows[0]["OPERATOR"] = DBNull.Value;
            Assert.True(oSearch.Search(oFolder, CEnumerator.Search.SearchableObject.DOCUMENT, ref oResults, "", CEnumerator.Search.SearchResultMode.Results,
                CEnumerator.Search.SearchType.Direct) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { sUnder }, oResults.Tables["SEARCH_RESULT"].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()));
            // By content (the vault's files, SEARCH #106/#107) it finds the document whose file holds the word, not the others.
            string sWord = "w" + Guid.NewGuid().ToString("N").Substring(0, 10);
            CDocument oDocument = new CDocument(ref oBaton);
            DataSet oHolder = DocumentTests.AddInput(oDocument, Unique("TXT").Replace(' ', '-'));
            oHolder.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = DocumentTests.TempFile(oDocument, "a file holding " + sWord);
            oHolder.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = "holder.txt";
            Assert.True(oDocument.AddDocument(ref oHolder) == ReturnCode.Success, Messages(oBaton));
            DataSet oContent = DocumentSearchInput(oSearch, "INPUT_CRITERIA_DETAILS", "DOC_NO", sFirstNo);
            oContent.Tables["INPUT_CRITERIA_DETAILS"].Rows.Clear();
            oContent.Tables["INPUT_CONTENT_SEARCH_CRITERIA_DETAILS"].Rows.Add("1", sWord);
            Assert.True(oSearch.Search(oContent, CEnumerator.Search.SearchableObject.DOCUMENT, ref oResults, "", CEnumerator.Search.SearchResultMode.Results,
                CEnumerator.Search.SearchType.Direct) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { oHolder.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString() }, oResults.Tables["SEARCH_RESULT"].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()));
            // So is a document that holds that file as an attachment (DOC_INFO_ASSO of the document at its revision).
            Query("INSERT INTO DOC_INFO_ASSO (ASSO_ID, LINK_OBJECT_ID, LINK_OBJECT_INT_REV_NO, FILE_ID) SELECT 80960, IDOC_ID, INT_REV_NO, {1}::int FROM DOC_INFO WHERE IDOC_ID = {0}::int RETURNING ASSO_ID",
                iSecond.ToString(), oHolder.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString());
            Assert.True(oSearch.Search(oContent, CEnumerator.Search.SearchableObject.DOCUMENT, ref oResults, "", CEnumerator.Search.SearchResultMode.Results,
                CEnumerator.Search.SearchType.Direct) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { iSecond.ToString(), oHolder.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString() }, oResults.Tables["SEARCH_RESULT"].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()));
            // By group (GROUP_CODE, GROUP_DESC: SEARCH #9/#10@CSearch.Search), the project system (ManageSystem) AddDocument sets as SYSTEM_ID: its document, not another group's.
            Query("INSERT INTO PART_GROUP_MSTR (GROUP_ID, GROUP_CODE, GROUP_DESC) VALUES (60400, 'G60400', 'Group 60400'), (60401, 'G60401', 'Group 60401') ON CONFLICT DO NOTHING RETURNING GROUP_ID");
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet oSystems = ProjectTests.ProjectInput(oProjects.GetSchemaManageSystem(), iOrderId);
            oSystems.Tables["ADD_SYSTEM"].Rows.Add(1, "G60400", null, null, 1);
            oSystems.Tables["ADD_SYSTEM"].Rows.Add(1, "G60401", null, null, 1);
            Assert.True(oProjects.ManageSystem(oSystems) == ReturnCode.Success, Messages(oBaton));
            string sGrouped = PutDocument(oBaton, iOrderId, null, 2, Scalar("SELECT ORD_SYS_ID FROM ORDER_SYSTEM WHERE ORDER_ID = {0}::int AND SYSTEM_CODE = 'G60400'", iOrderId.ToString())).ToString();
            PutDocument(oBaton, iOrderId, null, 2, Scalar("SELECT ORD_SYS_ID FROM ORDER_SYSTEM WHERE ORDER_ID = {0}::int AND SYSTEM_CODE = 'G60401'", iOrderId.ToString()));
            foreach ((string sField, string sValue) in new[] { ("GROUP_CODE", "G60400"), ("GROUP_DESC", "Group 60400") })
            {
                Assert.True(oSearch.Search(DocumentSearchInput(oSearch, "INPUT_CRITERIA_DETAILS", sField, sValue), CEnumerator.Search.SearchableObject.DOCUMENT, ref oResults, "",
                    CEnumerator.Search.SearchResultMode.Results, CEnumerator.Search.SearchType.Direct) == ReturnCode.Success, Messages(oBaton));
                Assert.Equal(new[] { sGrouped }, oResults.Tables["SEARCH_RESULT"].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()));
                // CDocument.SearchDocument by the same criterion (BizLogic #24/#4@CDocument.SearchDocument).
                DataSet oByDocument = oDocument.GetSchemaDocumentSearch(), oDocuments = null;
                oByDocument.Tables["INPUT_MAIN"].Rows.Add(1, 100, 1, (int)CEnumerator.Document.SearchType.Project, DBNull.Value);
                oByDocument.Tables["INPUT_DOC_CRITERIA_DETAILS"].Rows.Add(1, sField, sValue, DBNull.Value, DBNull.Value);
                Assert.True(oDocument.SearchDocument(oByDocument, ref oDocuments) == ReturnCode.Success, Messages(oBaton));
                Assert.Equal(new[] { sGrouped }, oDocuments.Tables[0].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()));
            }

            // A criterion given without a value is refused with its name.
            oInput.Tables["INPUT_CRITERIA_DETAILS"].Rows[0]["FIELD_VALUE"] = "";
            Assert.NotEqual(ReturnCode.Success, oSearch.Search(oInput, CEnumerator.Search.SearchableObject.DOCUMENT, ref oResults, "",
                CEnumerator.Search.SearchResultMode.Results, CEnumerator.Search.SearchType.Direct));
            Assert.Contains("A value is needed for the search criterion Document No.", Messages(oBaton));
            // So is one whose operator is none of the search's operators (SRCH 13).
            oInput.Tables["INPUT_CRITERIA_DETAILS"].Rows[0]["FIELD_VALUE"] = sFirstNo;
            oInput.Tables["INPUT_CRITERIA_DETAILS"].Rows[0]["OPERATOR"] = "99";
            Assert.NotEqual(ReturnCode.Success, oSearch.Search(oInput, CEnumerator.Search.SearchableObject.DOCUMENT, ref oResults, "",
                CEnumerator.Search.SearchResultMode.Results, CEnumerator.Search.SearchType.Direct));
            Assert.Contains("The operator given for the search criterion Document No is not valid.", Messages(oBaton));
            // A request without all its input tables is refused (DAO 36 in COMMON 1@CSearch.GetSchemaSearch, which had no text, nor room for it).
            DataSet oShort = new DataSet();
            oShort.Tables.Add(oInput.Tables["INPUT_MAIN"].Copy());
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oSearch.Search(oShort, CEnumerator.Search.SearchableObject.DOCUMENT, ref oResults, "",
                CEnumerator.Search.SearchResultMode.Results, CEnumerator.Search.SearchType.Direct));
            Assert.Equal("The search input is not valid: The input does not have all the tables it needs.", Messages(oBaton));

            // A branch search reads the branch-only criteria (WRENCH_WEBUI #9), not those of the object search.
            Query("INSERT INTO SEARCH_CRITERIA (SEARCH_CRITERIA_ID, SEARCHABLE_OBJECT, OBJECT_TYPE, BRANCH_SEARCH, SL_NO, CRITERIA_FIELD_NAME, CRITERIA_NAME) VALUES (60400, {1}, {0}, 1, 1, 'BRANCH_ID', 'Branch') ON CONFLICT DO NOTHING RETURNING SEARCH_CRITERIA_ID", ((int)CEnumerator.Objects.BRANCH).ToString(), ((int)CEnumerator.Search.SearchableObject.DOCUMENT).ToString());
            DataSet oCriteria = null;
            Assert.True(oSearch.GetSearchCriteria(CEnumerator.Search.SearchableObject.DOCUMENT, CEnumerator.Search.SearchType.BRANCH_SEARCH, ref oCriteria) == ReturnCode.OK, Messages(oBaton));
            Assert.Equal(new[] { "BRANCH_ID" }, oCriteria.Tables[0].Rows.Cast<DataRow>().Select(r => r["CRITERIA_FIELD_NAME"].ToString()));
            // Asked without a search type (the overload a host picks with two arguments), the criteria of every search of the object.
            Assert.True(oSearch.GetSearchCriteria(CEnumerator.Search.SearchableObject.DOCUMENT, ref oCriteria) == ReturnCode.OK, Messages(oBaton));
            Assert.Contains("DOC_NO", oCriteria.Tables[0].Rows.Cast<DataRow>().Select(r => r["CRITERIA_FIELD_NAME"].ToString()));
        }

        /// <summary>A Folder search with the equals operator (6) finds the documents of the level whose string it names, an underscore in it included.</summary>
        [Fact]
        public void AFolderSearchWithEqualsTakesAnUnderscoreAsItIs()
        {
            CBaton oBaton = SignedIn(60410);
            int iOrderId = PutProject(60410);
            Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (604100, 0, 1, 'D60410', 'Documents', 'D60410') ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            Wrench_DataContract.Genealogy.Genealogy oLevel = new Wrench_DataContract.Genealogy.Genealogy { PARENT_GENO_KEY = 604100, LEVEL_CODE = "F_" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper(), LEVEL_DESCRIPTION = "Underscored" };
            Assert.True(new CGenealogy(ref oBaton).CreateGenealogy(oLevel, false) == ReturnCode.Success, Messages(oBaton));
            string sDocument = PutDocument(oBaton, iOrderId, null, oLevel.GENO_KEY.Value).ToString();
            CSearch oSearch = new CSearch(ref oBaton);
            DataSet oResults = null;
            Assert.True(oSearch.Search(DocumentSearchInput(oSearch, "INPUT_CRITERIA_DETAILS", "GENEALOGY_STRING", "D60410" + oLevel.LEVEL_CODE), CEnumerator.Search.SearchableObject.DOCUMENT,
                ref oResults, "", CEnumerator.Search.SearchResultMode.Results, CEnumerator.Search.SearchType.Direct) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { sDocument }, oResults.Tables["SEARCH_RESULT"].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()));
        }

        /// <summary>
        /// CDocument.SearchDocument: a search by criteria (the folder, GENEALOGY_STRING) on the input of
        /// GetSchemaDocumentSearch finds the document registered in that folder and not the one beside it, with its
        /// count; a criterion on an unknown field is refused.
        /// </summary>
        [Fact]
        public void SearchDocumentFindsTheDocumentRegisteredInTheFolder()
        {
            CBaton oBaton = SignedIn(63200);
            int iOrderId = PutProject(63200);
            int iFirst = PutDocument(oBaton, iOrderId);
            int iSecond = PutDocument(oBaton, iOrderId);
            Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (63200, 0, 1, 'SEARCHED', 'Searched', '63200') ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            Query("UPDATE DOC_INFO SET GENO_KEY = 63200 WHERE IDOC_ID = {0} RETURNING IDOC_ID", iFirst.ToString());

            CDocument oDocument = new CDocument(ref oBaton);
            DataSet oInput = oDocument.GetSchemaDocumentSearch();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, 100, 1, (int)CEnumerator.Document.SearchType.Project, DBNull.Value);
            oInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Rows.Add(1, "GENEALOGY_STRING", "63200", DBNull.Value, DBNull.Value);
            DataSet oResults = null;
            Assert.True(oDocument.SearchDocument(oInput, ref oResults) == ReturnCode.Success, Messages(oBaton));
            List<string> oFound = oResults.Tables[0].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()).ToList();
            Assert.Equal(new[] { iFirst.ToString() }, oFound);
            Assert.Equal("1", oResults.Tables[1].Rows[0]["OBJECT_COUNT"].ToString());

            // A criterion on a field that is no document search field is refused.
            oInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Rows[0]["FIELD_NAME"] = "NO_SUCH_FIELD";
            Assert.NotEqual(ReturnCode.Success, oDocument.SearchDocument(oInput, ref oResults));
            Assert.Contains("A search criterion names a field that is not a document search field.", Messages(oBaton));

            // A content search (INPUT_CONTENT_SEARCH_CRITERIA_DETAILS) finds the document whose file in the vault holds the word, and not the others.
            string sWord = "w" + Guid.NewGuid().ToString("N").Substring(0, 10);
            DataSet oHolder = DocumentTests.AddInput(oDocument, Unique("TXT").Replace(' ', '-'));
            oHolder.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = DocumentTests.TempFile(oDocument, "a file holding " + sWord);
            oHolder.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = "holder.txt";
            Assert.True(oDocument.AddDocument(ref oHolder) == ReturnCode.Success, Messages(oBaton));
            DataSet oContent = oDocument.GetSchemaDocumentSearch();
            oContent.Tables["INPUT_MAIN"].Rows.Add(1, 100, 1, (int)CEnumerator.Document.SearchType.Project, DBNull.Value);
            oContent.Tables["INPUT_CONTENT_SEARCH_CRITERIA_DETAILS"].Rows.Add(1, sWord);
            Assert.True(oDocument.SearchDocument(oContent, ref oResults) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { oHolder.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString() }, oResults.Tables[0].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()));
        }

        /// <summary>
        /// Document workspaces: the documents the login registered come back in its workspace
        /// (GetDocumentWorkspace) and its counts (GetDocumentWorkspaceCount), and in its own workspace
        /// (GetMyDocumentWorkspaceData), narrowed to the documents asked for; a workspace without a login is refused.
        /// </summary>
        [Fact]
        public void RegisteredDocumentsComeBackInTheWorkspace()
        {
            CBaton oBaton = SignedIn(63201);
            int iOrderId = PutProject(63201);
            int iFirst = PutDocument(oBaton, iOrderId);
            int iSecond = PutDocument(oBaton, iOrderId);
            string sMine = Scalar("SELECT COUNT(*) FROM DOC_INFO WHERE CREATED_BY = 'ADMIN' AND isnull(IS_DELETED, 0) = 0").ToString();

            CDocument oDocument = new CDocument(ref oBaton);
            DataSet oWorkspace = null;
            Assert.True(oDocument.GetDocumentWorkspace("ADMIN", 0, "IDOC_ID, DOC_NO, ORDER_NO", "AND IDOC_ID IN (" + iFirst + ", " + iSecond + ")", ref oWorkspace) == ReturnCode.Success, Messages(oBaton));
            List<string> oIds = oWorkspace.Tables[0].Rows.Cast<DataRow>().Select(r => r["IDOC_ID"].ToString()).ToList();
            Assert.Contains(iFirst.ToString(), oIds);
            Assert.Contains(iSecond.ToString(), oIds);
            Assert.Equal("0", oWorkspace.Tables[1].Rows[0]["TOTAL_COUNT"].ToString());

            Assert.True(oDocument.GetDocumentWorkspaceCount("ADMIN", "", "", ref oWorkspace) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(sMine, oWorkspace.Tables[0].Rows[0]["TOTAL_DOCUMENTS_COUNT"].ToString());
            Assert.True(oDocument.GetDocumentWorkspaceCount("ADMIN", "", "ORDER_ID = " + iOrderId, ref oWorkspace) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("2", oWorkspace.Tables[0].Rows[0]["TOTAL_DOCUMENTS_COUNT"].ToString());
            // A document column in the field list gives the counts of each document.
            Assert.True(oDocument.GetDocumentWorkspaceCount("ADMIN", "IDOC_ID, TOTAL_DOCUMENTS_COUNT, UNREAD_COUNT", "ORDER_ID = " + iOrderId, ref oWorkspace) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { iFirst + "/1/0", iSecond + "/1/0" }, oWorkspace.Tables[0].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt64(r["IDOC_ID"])).Select(r => r["IDOC_ID"] + "/" + r["TOTAL_DOCUMENTS_COUNT"] + "/" + r["UNREAD_COUNT"]));

            Assert.True(oDocument.GetMyDocumentWorkspaceData(ref oWorkspace, "ADMIN", 0, "IDOC_ID, DOC_NO", new[] { iSecond }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { iSecond.ToString() }, oWorkspace.Tables[0].Rows.Cast<DataRow>().Select(r => r["IDOC_ID"].ToString()));
            Assert.Equal(sMine, oWorkspace.Tables[1].Rows[0]["TOTAL_COUNT"].ToString());

            Assert.NotEqual(ReturnCode.Success, oDocument.GetDocumentWorkspace("", 0, "", "", ref oWorkspace));
            Assert.Contains("Give the login name whose document workspace is read.", Messages(oBaton));
        }

        /// <summary>
        /// CSearch.LogSearch: a search of the user-management log (USER_LOG) by login name finds that
        /// login's sign-ins and not another's; a criterion that is no log search criterion is refused.
        /// </summary>
        [Fact]
        public void LogSearchFindsTheSignInsOfTheLogin()
        {
            CBaton oBaton = SignedIn(63202);
            Query("INSERT INTO USER_LOG (LOG_ID, LOGIN_NAME, LOGIN_ON, IP_ADDRESS) VALUES (63202, 'LOGSEARCH-A', now(), '127.0.0.1'), (63203, 'LOGSEARCH-B', now(), '127.0.0.1') ON CONFLICT DO NOTHING RETURNING LOG_ID");

            CSearch oSearch = new CSearch(ref oBaton);
            DataSet oInput = oSearch.GetSchemaLogSearch(CEnumerator.Search.SearchableObject.USER_MANAGEMENT);
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", ((int)CEnumerator.Search.SearchableObject.USER_MANAGEMENT).ToString());
            oInput.Tables["INPUT_CRITERIA_DETAILS"].Rows.Add("1", "LOGIN_NAME", "LOGSEARCH-A", DBNull.Value, DBNull.Value);
            DataSet oResults = null;
            Assert.True(oSearch.LogSearch(oInput, CEnumerator.Search.SearchableObject.USER_MANAGEMENT, ref oResults) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { "63202" }, oResults.Tables["LOG_SEARCH_RESULT"].Rows.Cast<DataRow>().Select(r => r["LOG_ID"].ToString()));

            oInput = oSearch.GetSchemaLogSearch(CEnumerator.Search.SearchableObject.USER_MANAGEMENT);
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", ((int)CEnumerator.Search.SearchableObject.USER_MANAGEMENT).ToString());
            oInput.Tables["INPUT_CRITERIA_DETAILS"].Rows.Add("1", "NO_SUCH_FIELD", "X", DBNull.Value, DBNull.Value);
            Assert.NotEqual(ReturnCode.Success, oSearch.LogSearch(oInput, CEnumerator.Search.SearchableObject.USER_MANAGEMENT, ref oResults));
            Assert.Contains("None of the criteria given is a log search criterion.", Messages(oBaton));
            // An operator that is none of the search's is refused by the criterion's name (WRENCH_WEBUI 24@CSearch.GetSearchCriteria).
            oInput = oSearch.GetSchemaLogSearch(CEnumerator.Search.SearchableObject.USER_MANAGEMENT);
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", ((int)CEnumerator.Search.SearchableObject.USER_MANAGEMENT).ToString());
            oInput.Tables["INPUT_CRITERIA_DETAILS"].Rows.Add("1", "LOGIN_NAME", "LOGSEARCH-A", "99", DBNull.Value);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oSearch.LogSearch(oInput, CEnumerator.Search.SearchableObject.USER_MANAGEMENT, ref oResults));
            Assert.Equal("The operator given for the log search criterion Login name is not valid.", Messages(oBaton));
        }

        /// <summary>
        /// GetSearchCriteria by search mode (WRENCH_WEBUI #101): the display fields of the document search
        /// and the custom property linked to documents come back; a custom-field criterion on a field that is no
        /// searchable custom property is refused (SRCH #4).
        /// </summary>
        [Fact]
        public void SearchModeCriteriaGiveTheDisplayFieldsAndTheCustomProperties()
        {
            CBaton oBaton = SignedIn(63203);
            int iCustomType = new CCustomProperties(ref oBaton).GetCustomFieldObjectType((int)CEnumerator.Search.SearchableObject.DOCUMENT);
            Query("INSERT INTO CUSTOM_CHAR_MSTR (CHAR_ID, CHAR_NAME, FIELD_NAME, DATA_TYPE, FIELD_SIZE, LOV_TYPE) VALUES (63203, 'Searched property', 'CHAR_63203', 1, 50, 0) ON CONFLICT DO NOTHING RETURNING CHAR_ID");
            Query("INSERT INTO CUSTOM_CLASS_CHAR_MSTR (CLASS_ID, CHAR_ID, IS_OBSOLETE) VALUES (63203, 63203, 0) RETURNING CLASS_ID");
            Query("INSERT INTO CUSTOM_OBJ_TYPE_CLASS_LINK (OBJ_TYPE_ID, OBJ_TYPE, CLASS_ID) VALUES (63203, {0}, 63203) RETURNING CLASS_ID", iCustomType.ToString());

            CSearch oSearch = new CSearch(ref oBaton);
            DataSet oCriteria = null;
            Assert.True(oSearch.GetSearchCriteria((CEnumerator.Search.SearchMode)CEnumerator.Search.SearchableObject.DOCUMENT, CEnumerator.Search.SearchableObject.DOCUMENT,
                CEnumerator.Search.SearchType.Direct, ref oCriteria) == ReturnCode.OK, Messages(oBaton));
            List<string> oFields = oCriteria.Tables[0].Rows.Cast<DataRow>().Select(r => r["FIELD_NAME"].ToString()).ToList();
            Assert.Contains("DOC_NO", oFields);
            Assert.Contains("DOC_DESCRIPTION", oFields);
            Assert.Contains("CHAR_63203", oFields);

            DataSet oInput = DocumentSearchInput(oSearch, "INPUT_CUST_CRITERIA_DETAILS", "CHAR_NONE", "X");
            DataSet oResults = null;
            Assert.NotEqual(ReturnCode.Success, oSearch.Search(oInput, CEnumerator.Search.SearchableObject.DOCUMENT, ref oResults, "", CEnumerator.Search.SearchResultMode.Results,
                CEnumerator.Search.SearchType.Direct));
            Assert.Contains("A search criterion given is not a searchable field or custom property of this object.", Messages(oBaton));
        }

        /// <summary>
        /// CSearch.Search with value-list criteria (INPUT_CUST_LOV_CRITERIA_DETAILS): two values of one
        /// value-list property find the two documents holding them and not the third; a list naming a field that is
        /// no searchable custom property beside one that is, is refused.
        /// </summary>
        [Fact]
        public void AValueListSearchFindsTheDocumentsHoldingAnyOfItsValues()
        {
            CBaton oBaton = SignedIn(67100);
            int iOrderId = PutProject(67100);
            int iCustomType = new CCustomProperties(ref oBaton).GetCustomFieldObjectType((int)CEnumerator.Search.SearchableObject.DOCUMENT);
            Query("ALTER TABLE CUSTOM_DOC_CHAR_DETAILS ADD COLUMN IF NOT EXISTS CHAR_67100 varchar(1024)");
            Query("ALTER TABLE CUSTOM_DOC_CHAR_DETAILS_REV ADD COLUMN IF NOT EXISTS CHAR_67100 varchar(1024)");
            Query("INSERT INTO CUSTOM_CHAR_MSTR (CHAR_ID, CHAR_NAME, FIELD_NAME, DATA_TYPE, FIELD_SIZE, LOV_TYPE) VALUES (67100, 'Discipline list', 'CHAR_67100', 1, 20, {0}) ON CONFLICT DO NOTHING RETURNING CHAR_ID", ((int)CEnumerator.Search.Properties.LovType.Character).ToString());
            Query("INSERT INTO CUSTOM_CLASS_CHAR_MSTR (CLASS_ID, CHAR_ID, IS_OBSOLETE) VALUES (67100, 67100, 0) RETURNING CLASS_ID");
            Query("INSERT INTO CUSTOM_OBJ_TYPE_CLASS_LINK (OBJ_TYPE_ID, OBJ_TYPE, CLASS_ID) VALUES (67100, {0}, 67100) RETURNING CLASS_ID", iCustomType.ToString());
            string sTag = Guid.NewGuid().ToString("N").Substring(0, 6);
            List<string> oIds = new List<string>();
            foreach (string sHeld in new[] { "CIV" + sTag, "MEC" + sTag, "ELE" + sTag })
            {
                oIds.Add(PutDocument(oBaton, iOrderId).ToString());
                Query("INSERT INTO CUSTOM_DOC_CHAR_DETAILS (OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO, CHAR_67100) VALUES (0, {0}::int, 0, {1})", oIds[oIds.Count - 1], sHeld);
            }

            CSearch oSearch = new CSearch(ref oBaton);
            DataSet oInput = DocumentSearchInput(oSearch, "INPUT_CUST_LOV_CRITERIA_DETAILS", "CHAR_67100", "CIV" + sTag);
            oInput.Tables["INPUT_CUST_LOV_CRITERIA_DETAILS"].Rows.Add("1", "CHAR_67100", "MEC" + sTag, ((int)CEnumerator.Search.Operator.oEquals).ToString(), DBNull.Value);
            DataSet oResults = null;
            Assert.True(oSearch.Search(oInput, CEnumerator.Search.SearchableObject.DOCUMENT, ref oResults, "", CEnumerator.Search.SearchResultMode.Results,
                CEnumerator.Search.SearchType.Direct) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { oIds[0], oIds[1] }, oResults.Tables["SEARCH_RESULT"].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()).OrderBy(s => int.Parse(s)));

            oInput.Tables["INPUT_CUST_LOV_CRITERIA_DETAILS"].Rows.Add("1", "CHAR_NONE", "X", ((int)CEnumerator.Search.Operator.oEquals).ToString(), DBNull.Value);
            Assert.NotEqual(ReturnCode.Success, oSearch.Search(oInput, CEnumerator.Search.SearchableObject.DOCUMENT, ref oResults, "", CEnumerator.Search.SearchResultMode.Results,
                CEnumerator.Search.SearchType.Direct));
            Assert.Contains("A search criterion given is not a searchable field or custom property of this object.", Messages(oBaton));
        }

        /// <summary>
        /// CDocument.SearchDocument with custom-property criteria (INPUT_DOC_CUST_CRITERIA_DETAILS): a plain
        /// property is matched on its column of CUSTOM_DOC_CHAR_DETAILS, a value-list property on the list value the
        /// document holds (CUSTOM_OBJECT_CHAR_LOV_VALUES); each finds the two documents holding the value and not the
        /// third; a field that is no custom property of documents is refused.
        /// </summary>
        [Fact]
        public void SearchDocumentFindsTheDocumentsHoldingTheCustomPropertyValue()
        {
            CBaton oBaton = SignedIn(67102);
            int iOrderId = PutProject(67102);
            foreach (string sTable in new[] { "CUSTOM_DOC_CHAR_DETAILS", "CUSTOM_DOC_CHAR_DETAILS_REV" })
            {
                Query("ALTER TABLE " + sTable + " ADD COLUMN IF NOT EXISTS CHAR_67102 varchar(20), ADD COLUMN IF NOT EXISTS CHAR_67103 varchar(1024)");
            }
            Query("INSERT INTO CUSTOM_CHAR_MSTR (CHAR_ID, CHAR_NAME, FIELD_NAME, DATA_TYPE, FIELD_SIZE, LOV_TYPE) VALUES (67102, 'Sheet', 'CHAR_67102', 1, 20, 0), (67103, 'Trade', 'CHAR_67103', 1, 1024, 1) ON CONFLICT DO NOTHING RETURNING CHAR_ID");
            Query("INSERT INTO CUSTOM_CLASS_CHAR_MSTR (CLASS_ID, CHAR_ID, IS_OBSOLETE) VALUES (67102, 67102, 0), (67102, 67103, 0) RETURNING CLASS_ID");
            Query("INSERT INTO CUSTOM_OBJ_TYPE_CLASS_LINK (OBJ_TYPE_ID, OBJ_TYPE, CLASS_ID) VALUES (67102, 0, 67102) RETURNING CLASS_ID");
            Query("INSERT INTO CUSTOM_LOV_MSTR (LOV_ID, CHAR_ID, LOV_VALUE) VALUES (67102, 67103, 'Civil'), (67103, 67103, 'Mechanical') ON CONFLICT DO NOTHING RETURNING LOV_ID");
            string sTag = Guid.NewGuid().ToString("N").Substring(0, 6);
            List<string> oIds = new List<string>();
            foreach (string sHeld in new[] { "1", "2", "1" })
            {
                oIds.Add(PutDocument(oBaton, iOrderId).ToString());
                Query("INSERT INTO CUSTOM_DOC_CHAR_DETAILS (OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO, CHAR_67102) VALUES (0, {0}::int, 0, {1})", oIds[oIds.Count - 1], sTag + sHeld);
                Query("INSERT INTO CUSTOM_OBJECT_CHAR_LOV_VALUES (OBJECT_TYPE, OBJECT_ID, CHAR_ID, LOV_ID) VALUES (0, {0}::int, 67103, {1}::int)", oIds[oIds.Count - 1], "6710" + (sHeld == "1" ? "2" : "3"));
            }

            CDocument oDocument = new CDocument(ref oBaton);
            DataSet oResults = null;
            foreach (string[] sCriterion in new[] { new[] { "CHAR_67102", sTag + "1" }, new[] { "CHAR_67103", "Civil" } })
            {
                DataSet oInput = oDocument.GetSchemaDocumentSearch();
                oInput.Tables["INPUT_MAIN"].Rows.Add(1, 100, 1, (int)CEnumerator.Document.SearchType.Project, DBNull.Value);
                oInput.Tables["INPUT_DOC_CUST_CRITERIA_DETAILS"].Rows.Add(1, sCriterion[0], sCriterion[1], DBNull.Value, DBNull.Value);
                Assert.True(oDocument.SearchDocument(oInput, ref oResults) == ReturnCode.Success, Messages(oBaton));
                Assert.Equal(new[] { oIds[0], oIds[2] }, oResults.Tables[0].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()).OrderBy(s => int.Parse(s)));
                Assert.Equal("2", oResults.Tables[1].Rows[0]["OBJECT_COUNT"].ToString());
            }

            DataSet oWrong = oDocument.GetSchemaDocumentSearch();
            oWrong.Tables["INPUT_MAIN"].Rows.Add(1, 100, 1, (int)CEnumerator.Document.SearchType.Project, DBNull.Value);
            oWrong.Tables["INPUT_DOC_CUST_CRITERIA_DETAILS"].Rows.Add(1, "CHAR_NONE", "X", DBNull.Value, DBNull.Value);
            Assert.NotEqual(ReturnCode.Success, oDocument.SearchDocument(oWrong, ref oResults));
            Assert.Contains("A search criterion names a field that is not a document search field.", Messages(oBaton));
        }
        #endregion

        #region Submittals

        /// <summary>A DetachSubmittalFiles input: file sFileId of submittal sId.</summary>
        private static DataSet SubmittalFileDetach(string sId, string sFileId)
        {
            DataSet oDetach = new DataSet();
            oDetach.Tables.Add("INPUT_MAIN").Columns.AddRange(new[] { new DataColumn("PROCESS_ID"), new DataColumn("SUBMITTAL_ID") });
            oDetach.Tables.Add("INPUT_SUBMITTAL_FILES_DETACH").Columns.AddRange(new[] { new DataColumn("PROCESS_ID"), new DataColumn("SUBMITTAL_FILE_ID") });
            oDetach.Tables["INPUT_MAIN"].Rows.Add("1", sId);
            oDetach.Tables["INPUT_SUBMITTAL_FILES_DETACH"].Rows.Add("1", sFileId);
            return oDetach;
        }

        /// <summary>The number generator's object types of a submittal and a package.</summary>
        private const int Submittal = (int)CDBEnumManager.EnumObjectType.clsSubmittal, Package = (int)CEnumerator.Precarve.ObjectType.PACKAGE;

        /// <summary>A submittal of type SUB in the project under reference number sRefNo (one the generator gave out: GeneratedNumber).</summary>
        private static DataSet SubmittalInput(CSubmittal oSubmittal, int iOrderId, string sRefNo)
        {
            DataSet oInput = null;
            Assert.Equal(ReturnCode.Success, oSubmittal.GetInputSchema(CEnumerator.Operations.CreateSubmittal, ref oInput));
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", sRefNo, "Submittal " + sRefNo, "SUB", iOrderId, "", "", "");
            oInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows.Add(1, "ADMIN", 0);
            return oInput;
        }

        /// <summary>
        /// Two submittals created on a project are read back through GetSubmittalDetails; a second one with the
        /// reference number of the first is refused.
        /// </summary>
        [Fact]
        public void SubmittalsCreatedAreReadBackAndARepeatedNumberIsRefused()
        {
            CBaton oBaton = SignedIn(31500);
            Grant(oBaton, CEnumerator.Objects.SUBMITTAL, (int)CEnumerator.Masters.Security.Create);
            Grant(oBaton, CEnumerator.Objects.SUBMITTAL, (int)CEnumerator.Masters.Security.Edit);
            int iOrderId = PutProject(31500);
            Query("INSERT INTO ORDER_TRANSMITTAL_TYPES (ORDER_ID, TRANS_TYPE_CODE, TRANS_CATEGORY, NUM_TEMPLATE_ID) SELECT {0}, 'SUB', 1, 31500 WHERE NOT EXISTS (SELECT 1 FROM ORDER_TRANSMITTAL_TYPES WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = 'SUB') RETURNING ORDER_ID", iOrderId.ToString());
            Query("INSERT INTO ORDER_SETTINGS (ORDER_ID, ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING) SELECT {0}, 0 WHERE NOT EXISTS (SELECT 1 FROM ORDER_SETTINGS WHERE ORDER_ID = {0}) RETURNING ORDER_ID", iOrderId.ToString());
            Query("INSERT INTO TRANSMITTAL_TYPE_MSTR (TRANS_TYPE_ID, TRANS_CODE, TRANS_DESC, CATEGORY) VALUES (31500, 'SUB', 'Submittal', 1) ON CONFLICT DO NOTHING RETURNING TRANS_TYPE_ID");
            CSubmittal oSubmittal = new CSubmittal(ref oBaton);
            string sFirst = GeneratedNumber(oBaton, Submittal), sSecond = GeneratedNumber(oBaton, Submittal);

            DataSet oInput = SubmittalInput(oSubmittal, iOrderId, sFirst);
            Assert.True(oSubmittal.SubmittalOperations(CEnumerator.Operations.CreateSubmittal, ref oInput) == ReturnCode.Success, Messages(oBaton));
            int iFirstId = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"]);
            oInput = SubmittalInput(oSubmittal, iOrderId, sSecond);
            Assert.True(oSubmittal.SubmittalOperations(CEnumerator.Operations.CreateSubmittal, ref oInput) == ReturnCode.Success, Messages(oBaton));
            int iSecondId = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"]);
            Assert.NotEqual(iFirstId, iSecondId);

            DataSet oDetails = null;
            Assert.True(oSubmittal.GetSubmittalDetails(iFirstId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(sFirst, oDetails.Tables["SUBMITTAL_HEADER"].Rows[0]["SUBMITTAL_REF_NO"].ToString());
            Assert.Equal("ADMIN", oDetails.Tables["RECIPIENT_DETAILS"].Rows[0]["LOGIN_NAME"].ToString());
            Assert.True(oSubmittal.GetSubmittalDetails(iSecondId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(sSecond, oDetails.Tables["SUBMITTAL_HEADER"].Rows[0]["SUBMITTAL_REF_NO"].ToString());
            Assert.NotEqual(ReturnCode.Success, oSubmittal.GetSubmittalDetails(-1, ref oDetails));
            Assert.Contains("Give a valid submittal.", Messages(oBaton));

            // The first submittal's description is updated (UpdateSubmittal) and read back.
            Assert.Equal(ReturnCode.Success, oSubmittal.GetInputSchema(CEnumerator.Operations.UpdateSubmittal, ref oInput));
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", iFirstId.ToString(), sFirst, "Updated " + sFirst, "SUB", iOrderId.ToString(), "", "", "", 0);
            // A recipient added on the way, whose address goes to the editor's address book (SUBMITTALS #18@CSubmittal.UpdateSubmittal).
            string sCc = Unique("CC").Replace(' ', '-');
            Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME, EMAIL_ADDRESS) VALUES (70775, {0}, {0}, {1}) RETURNING USER_ID", sCc, sCc + "@example.com");
            oInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows.Add(1, sCc, 1);
            Assert.True(oSubmittal.SubmittalOperations(CEnumerator.Operations.UpdateSubmittal, ref oInput) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oSubmittal.GetSubmittalDetails(iFirstId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Updated " + sFirst, oDetails.Tables["SUBMITTAL_HEADER"].Rows[0]["SUBMITTAL_DESC"].ToString());
            Assert.Contains(sCc, oDetails.Tables["RECIPIENT_DETAILS"].Rows.Cast<DataRow>().Select(r => r["LOGIN_NAME"].ToString()));
            // ADMIN, the primary recipient, also made a recipient of type 2 and taken off as that alone, stays primary.
            foreach (string sTable in new[] { "INPUT_SUBMITTAL_RECIPIENTS_ADD", "INPUT_SUBMITTAL_RECIPIENTS_REMOVE" })
            {
                Assert.Equal(ReturnCode.Success, oSubmittal.GetInputSchema(CEnumerator.Operations.UpdateSubmittal, ref oInput));
                oInput.Tables["INPUT_MAIN"].Rows.Add("1", iFirstId.ToString(), sFirst, "Updated " + sFirst, "SUB", iOrderId.ToString(), "", "", "", 0);
                oInput.Tables[sTable].Rows.Add(1, "ADMIN", 2);
                Assert.True(oSubmittal.SubmittalOperations(CEnumerator.Operations.UpdateSubmittal, ref oInput) == ReturnCode.Success, Messages(oBaton));
            }
            Assert.True(oSubmittal.GetSubmittalDetails(iFirstId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("0", oDetails.Tables["RECIPIENT_DETAILS"].Rows.Cast<DataRow>().Single(r => r["LOGIN_NAME"].ToString() == "ADMIN")["RECIPIENT_TYPE"].ToString());
            // The address book is the editor's: a user's, kept under his login id (ObjectType.USER is the Objects.USER ManageAddressBook reads).
            Assert.Equal(Scalar("SELECT LOGIN_ID::text FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN'"), Scalar("SELECT OBJECT_ID FROM EMAIL_ADDRESS_BOOK_MST WHERE OBJECT_TYPE = {0}::int AND EMAIL_ADDRESS = {1}",
                ((int)CEnumerator.Objects.USER).ToString(), sCc + "@example.com"));

            // Both submittals are in the workspace of their creator and recipient (GetSubmittalWorkspace); a workspace
            // asked for no one is refused.
            DataSet oWorkspace = null;
            Assert.True(oSubmittal.GetSubmittalWorkspace("ADMIN", 0, "", "", ref oWorkspace) == ReturnCode.Success, Messages(oBaton));
            List<string> oInWorkspace = oWorkspace.Tables[0].Rows.Cast<DataRow>().Select(r => r["SUBMITTAL_ID"].ToString()).ToList();
            Assert.Contains(iFirstId.ToString(), oInWorkspace);
            Assert.Contains(iSecondId.ToString(), oInWorkspace);
            Assert.Equal(oInWorkspace.Count.ToString(), oWorkspace.Tables[1].Rows[0]["TOTAL_COUNT"].ToString());
            // The latest ones (a row count, which orders them), narrowed by the caller's filter, give the first alone.
            Assert.True(oSubmittal.GetSubmittalWorkspace("ADMIN", 5, "SUBMITTAL_ID", "AND SUBMITTAL_ID = " + iFirstId, ref oWorkspace) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(iFirstId.ToString(), oWorkspace.Tables[0].Rows.Cast<DataRow>().Single()["SUBMITTAL_ID"].ToString());
            Assert.NotEqual(ReturnCode.Success, oSubmittal.GetSubmittalWorkspace("", 0, "", "", ref oWorkspace));
            Assert.Contains("A login name is needed to read a submittal workspace.", Messages(oBaton));

            // The second submittal, in authoring, is removed (RemoveSubmittal) with the Delete right (REMOVE_IN_AUTH), refused
            // without it: it leaves the workspace, the first stays.
            Assert.Equal(ReturnCode.Success, oSubmittal.GetInputSchema(CEnumerator.Operations.RemoveSubmittal, ref oInput));
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", iSecondId.ToString());
            Assert.NotEqual(ReturnCode.Success, oSubmittal.SubmittalOperations(CEnumerator.Operations.RemoveSubmittal, ref oInput));
            Assert.Contains("the right to delete", Messages(oBaton));
            Grant(oBaton, CEnumerator.Objects.SUBMITTAL, (int)CEnumerator.Masters.Security.Delete);
            Assert.True(oSubmittal.SubmittalOperations(CEnumerator.Operations.RemoveSubmittal, ref oInput) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oSubmittal.GetSubmittalWorkspace("ADMIN", 0, "", "", ref oWorkspace) == ReturnCode.Success, Messages(oBaton));
            oInWorkspace = oWorkspace.Tables[0].Rows.Cast<DataRow>().Select(r => r["SUBMITTAL_ID"].ToString()).ToList();
            Assert.Contains(iFirstId.ToString(), oInWorkspace);
            Assert.DoesNotContain(iSecondId.ToString(), oInWorkspace);

            // A file is attached to the first submittal (AttachSubmittalFiles, the file registered from its temporary URL)
            // and read back with its details.
            DataSet oFiles = new DataSet();
            oFiles.Tables.Add("INPUT_MAIN").Columns.AddRange(new[] { new DataColumn("PROCESS_ID"), new DataColumn("SUBMITTAL_ID") });
            oFiles.Tables.Add("INPUT_SUBMITTAL_FILES_ADD").Columns.AddRange(new[] { new DataColumn("PROCESS_ID"), new DataColumn("FILE_URL"), new DataColumn("FILE_NAME"),
                new DataColumn("REMARKS"), new DataColumn("SOURCE_LOCATION"), new DataColumn("IS_ENCRYPTED"), new DataColumn("SUBMITTAL_DOC_TYPE_ID") });
            oFiles.Tables["INPUT_MAIN"].Rows.Add("1", iFirstId.ToString());
            string sUrl = string.Empty;
            Assert.Equal(ReturnCode.Success, new CDocument(ref oBaton).CreateTempFile(new Wrench_DataContract.Document.CreateTempFile { CONTENT = "specification" }, ref sUrl));
            oFiles.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows.Add("1", sUrl, "specification.txt", "Specification", "", "0", DBNull.Value);
            Assert.True(oSubmittal.AttachSubmittalFiles(oFiles) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oSubmittal.GetSubmittalDetails(iFirstId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("specification.txt", oDetails.Tables["FILE_DETAILS"].Rows[0]["ORIGINAL_F_NAME"].ToString());
            // Its remarks are changed through UpdateSubmittal (UpdateSubmittalFiles: the file's DOC_TYPE is the submittal file type
            // AttachSubmittalFiles writes, 37; BizLogic #1003@CSubmittal.UpdateSubmittalFiles).
            string sFileId = oDetails.Tables["FILE_DETAILS"].Rows[0]["SUBMITTAL_FILE_ID"].ToString();
            Assert.Equal(ReturnCode.Success, oSubmittal.GetInputSchema(CEnumerator.Operations.UpdateSubmittal, ref oInput));
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", iFirstId.ToString(), sFirst, "Updated " + sFirst, "SUB", iOrderId.ToString(), "", "", "", 0);
            DataRow oFileUpdate = oInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].NewRow();
            oFileUpdate["PROCESS_ID"] = 1;
            oFileUpdate["SUBMITTAL_FILE_ID"] = sFileId;
            oFileUpdate["REMARKS"] = "Specification, revised";
            oInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows.Add(oFileUpdate);
            Assert.True(oSubmittal.SubmittalOperations(CEnumerator.Operations.UpdateSubmittal, ref oInput) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oSubmittal.GetSubmittalDetails(iFirstId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Specification, revised", oDetails.Tables["FILE_DETAILS"].Rows[0]["REMARKS"].ToString());
            // It is detached again with the submittal's Edit right (DetachSubmittalFiles: ADD_OR_EDIT_SUBMITTALS, BIZ_SUBMITTAL #1,
            // BizLogic #2001@CSubmittal.UpdateSubmittalFiles); a file the submittal does not hold is refused.
            Assert.NotEqual(ReturnCode.Success, oSubmittal.DetachSubmittalFiles(SubmittalFileDetach(iFirstId.ToString(), "0")));
            Assert.Contains("A file given does not belong to this submittal.", Messages(oBaton));
            Assert.True(oSubmittal.DetachSubmittalFiles(SubmittalFileDetach(iFirstId.ToString(), sFileId)) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oSubmittal.GetSubmittalDetails(iFirstId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(0, oDetails.Tables["FILE_DETAILS"].Rows.Count);

            oInput = SubmittalInput(oSubmittal, iOrderId, sFirst);
            Assert.NotEqual(ReturnCode.Success, oSubmittal.SubmittalOperations(CEnumerator.Operations.CreateSubmittal, ref oInput));
            Assert.Contains("already", Messages(oBaton));

            // So is a reference number that the number generator never gave out (BizLogic 300@CSubmittal.CreateSubmittal).
            string sNotGiven = Unique("SUB");
            oInput = SubmittalInput(oSubmittal, iOrderId, sNotGiven);
            Assert.NotEqual(ReturnCode.Success, oSubmittal.SubmittalOperations(CEnumerator.Operations.CreateSubmittal, ref oInput));
            Assert.Contains("The reference number was not given out by the number generator for submittals.", Messages(oBaton));

            // A project that takes only its resources as recipients refuses a recipient who is none (BIZLOGIC #11@CProjects.RemoveNonProjectResources), and
            // takes him once he is one.
            Query("UPDATE ORDER_SETTINGS SET ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING = 1 WHERE ORDER_ID = {0} RETURNING ORDER_ID", iOrderId.ToString());
            oInput = SubmittalInput(oSubmittal, iOrderId, GeneratedNumber(oBaton, Submittal));
            Assert.NotEqual(ReturnCode.Success, oSubmittal.SubmittalOperations(CEnumerator.Operations.CreateSubmittal, ref oInput));
            Assert.Contains("The project takes only its own resources as recipients", Messages(oBaton));
            Query("INSERT INTO ORDER_RESOURCES (ORDER_ID, LOGIN_NAME) VALUES ({0}, 'ADMIN') RETURNING ORDER_ID", iOrderId.ToString());
            Assert.True(oSubmittal.SubmittalOperations(CEnumerator.Operations.CreateSubmittal, ref oInput) == ReturnCode.Success, Messages(oBaton));
            // A recipient who is no user is sought among its resources (PROJECTS #6@CProjects.RemoveNonProjectResources): refused until he is one.
            oInput = SubmittalInput(oSubmittal, iOrderId, GeneratedNumber(oBaton, Submittal));
            oInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows.Add(1, "GONE31501", 0);
            Assert.NotEqual(ReturnCode.Success, oSubmittal.SubmittalOperations(CEnumerator.Operations.CreateSubmittal, ref oInput));
            Assert.Contains("The project takes only its own resources as recipients", Messages(oBaton));
            Query("INSERT INTO ORDER_RESOURCES (ORDER_ID, LOGIN_NAME) VALUES ({0}, 'GONE31501') RETURNING ORDER_ID", iOrderId.ToString());
            Assert.True(oSubmittal.SubmittalOperations(CEnumerator.Operations.CreateSubmittal, ref oInput) == ReturnCode.Success, Messages(oBaton));
        }

        /// <summary>
        /// SubmitSubmittal and CompleteSubmittal, each refused without its right on the submittal object type
        /// (SUBMIT_SUBMITTAL is its Submit right, CAN_SUBMIT; COMPLETE_SUBMITTAL its Complete right, CAN_COMPLETE, granted as Approve): a
        /// submittal with a file is submitted and then completed, each read back by GetSubmittalDetails.
        /// </summary>
        [Fact]
        public void ASubmittalIsSubmittedAndCompletedWithItsRights()
        {
            CBaton oBaton = SignedIn(67620);
            Grant(oBaton, CEnumerator.Objects.SUBMITTAL, (int)CEnumerator.Masters.Security.Create);
            Grant(oBaton, CEnumerator.Objects.SUBMITTAL, (int)CEnumerator.Masters.Security.Edit);
            // Both are withdrawn first (another test may hold them) and granted through ManageSecurity below.
            void Right(string sField, string sValue) => Query("UPDATE SECURITY_RIGHTS SET " + sField + " = {0}::int WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {1}::int AND LOGIN_NAME = 'ADMIN' RETURNING RELATED_ID",
                sValue, ((int)CEnumerator.Objects.SUBMITTAL).ToString());
            Right("CAN_SUBMIT", "0");
            Right("CAN_COMPLETE", "0");
            int iOrderId = PutProject(67620);
            Query("INSERT INTO ORDER_TRANSMITTAL_TYPES (ORDER_ID, TRANS_TYPE_CODE, TRANS_CATEGORY, NUM_TEMPLATE_ID) SELECT {0}, 'SUB', 1, 67620 WHERE NOT EXISTS (SELECT 1 FROM ORDER_TRANSMITTAL_TYPES WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = 'SUB') RETURNING ORDER_ID", iOrderId.ToString());
            Query("INSERT INTO ORDER_SETTINGS (ORDER_ID, ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING) SELECT {0}, 0 WHERE NOT EXISTS (SELECT 1 FROM ORDER_SETTINGS WHERE ORDER_ID = {0}) RETURNING ORDER_ID", iOrderId.ToString());
            Query("INSERT INTO TRANSMITTAL_TYPE_MSTR (TRANS_TYPE_ID, TRANS_CODE, TRANS_DESC, CATEGORY) VALUES (31500, 'SUB', 'Submittal', 1) ON CONFLICT DO NOTHING RETURNING TRANS_TYPE_ID");
            CSubmittal oSubmittal = new CSubmittal(ref oBaton);
            DataSet oInput = SubmittalInput(oSubmittal, iOrderId, GeneratedNumber(oBaton, Submittal));
            Assert.True(oSubmittal.SubmittalOperations(CEnumerator.Operations.CreateSubmittal, ref oInput) == ReturnCode.Success, Messages(oBaton));
            string sId = oInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString();
            DataSet oFiles = new DataSet();
            oFiles.Tables.Add("INPUT_MAIN").Columns.AddRange(new[] { new DataColumn("PROCESS_ID"), new DataColumn("SUBMITTAL_ID") });
            oFiles.Tables.Add("INPUT_SUBMITTAL_FILES_ADD").Columns.AddRange(new[] { new DataColumn("PROCESS_ID"), new DataColumn("FILE_URL"), new DataColumn("FILE_NAME"),
                new DataColumn("REMARKS"), new DataColumn("SOURCE_LOCATION"), new DataColumn("IS_ENCRYPTED"), new DataColumn("SUBMITTAL_DOC_TYPE_ID") });
            oFiles.Tables["INPUT_MAIN"].Rows.Add("1", sId);
            string sUrl = string.Empty;
            Assert.Equal(ReturnCode.Success, new CDocument(ref oBaton).CreateTempFile(new Wrench_DataContract.Document.CreateTempFile { CONTENT = "drawing list" }, ref sUrl));
            oFiles.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows.Add("1", sUrl, "drawings.txt", "Drawing list", "", "0", DBNull.Value);
            Assert.True(oSubmittal.AttachSubmittalFiles(oFiles) == ReturnCode.Success, Messages(oBaton));
            // A file given a document type stops at the type check (BizLogic #30035 names no table), reported as the failure it is (BizLogic 1), not as an incomplete request.
            oFiles.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows[0]["SUBMITTAL_DOC_TYPE_ID"] = "3";
            Assert.NotEqual(ReturnCode.Success, oSubmittal.AttachSubmittalFiles(oFiles));
            Assert.Contains("The request failed: ", Messages(oBaton));
            Assert.DoesNotContain("The submittal request is incomplete", Messages(oBaton));
            oFiles.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows[0]["SUBMITTAL_DOC_TYPE_ID"] = DBNull.Value;

            DataSet oSubmit = null, oComplete = null, oDetails = null;
            Assert.Equal(ReturnCode.Success, oSubmittal.GetInputSchema(CEnumerator.Operations.SubmitSubmittal, ref oSubmit));
            // A submit naming no submittal is refused with its own message (SUBMITTAL 2@CSubmittal.AttachSubmittalFiles; it read the counter's).
            Assert.NotEqual(ReturnCode.Success, oSubmittal.SubmittalOperations(CEnumerator.Operations.SubmitSubmittal, ref oSubmit));
            Assert.Contains("The submittal request is incomplete", Messages(oBaton));
            oSubmit.Tables["INPUT_MAIN"].Rows.Add("1", sId);
            Assert.NotEqual(ReturnCode.Success, oSubmittal.SubmittalOperations(CEnumerator.Operations.SubmitSubmittal, ref oSubmit));
            Assert.Contains("the right to submit", Messages(oBaton));
            Grant(oBaton, CEnumerator.Objects.SUBMITTAL, (int)CEnumerator.Masters.Security.Submit);
            Assert.True(oSubmittal.SubmittalOperations(CEnumerator.Operations.SubmitSubmittal, ref oSubmit) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oSubmittal.GetSubmittalDetails(int.Parse(sId), ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("1", oDetails.Tables["SUBMITTAL_HEADER"].Rows[0]["SUBMITTAL_STATUS"].ToString());
            Assert.Equal("ADMIN", oDetails.Tables["SUBMITTAL_HEADER"].Rows[0]["SUBMITTED_BY"].ToString());
            // Its file is registered as a document's file (RegisterSubmittalFiles: ADD_FILE_FROM_EXISTING_FILE is the submittal's Edit right;
            // SUBMITTALS #6@CSubmittal.RegisterSubmittalFiles), read back by GetSubmittalDetails; a file registered already is refused.
            string sSubmittalFileId = oDetails.Tables["FILE_DETAILS"].Rows[0]["SUBMITTAL_FILE_ID"].ToString();
            string sDocFileId = Scalar("SELECT FILE_ID::text FROM DOC_INFO WHERE IDOC_ID = {0}::int", PutDocument(oBaton, iOrderId, "registered drawing list").ToString()).ToString();
            DataSet oRegister = null;
            Assert.Equal(ReturnCode.Success, oSubmittal.GetInputSchema(CEnumerator.Operations.RegisterSubmittalFiles, ref oRegister));
            oRegister.Tables["INPUT_MAIN"].Rows.Add("1", sId, sSubmittalFileId, sDocFileId);
            oBaton.Messages.Clear();
            Assert.True(oSubmittal.SubmittalOperations(CEnumerator.Operations.RegisterSubmittalFiles, ref oRegister) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oSubmittal.GetSubmittalDetails(int.Parse(sId), ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(sDocFileId, oDetails.Tables["FILE_DETAILS"].Rows[0]["FILE_ID"].ToString());
            Assert.Equal("ADMIN", oDetails.Tables["FILE_DETAILS"].Rows[0]["REGISTERED_BY"].ToString());
            Assert.NotEqual(ReturnCode.Success, oSubmittal.SubmittalOperations(CEnumerator.Operations.RegisterSubmittalFiles, ref oRegister));
            Assert.Contains("The submittal file has already been replaced.", Messages(oBaton));
            // Nor a new file (BizLogic 15@CSubmittal.ValidateAttachSubmittalFiles, UPLOAD_NOT_ALLOWED).
            Assert.NotEqual(ReturnCode.Success, oSubmittal.AttachSubmittalFiles(oFiles));
            Assert.Contains("Files cannot be attached to a submitted submittal", Messages(oBaton));
            // A submitted submittal takes no new recipient unless the configuration allows editing in submitted status.
            DataSet oUpdate = null;
            Assert.Equal(ReturnCode.Success, oSubmittal.GetInputSchema(CEnumerator.Operations.UpdateSubmittal, ref oUpdate));
            oUpdate.Tables["INPUT_MAIN"].Rows.Add("1", sId, DBNull.Value, "Updated", DBNull.Value, DBNull.Value, "", "", "", 0);
            oUpdate.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows.Add(1, "ADMIN", 1);
            Assert.NotEqual(ReturnCode.Success, oSubmittal.SubmittalOperations(CEnumerator.Operations.UpdateSubmittal, ref oUpdate));
            Assert.Contains("The recipients of a submitted submittal cannot be changed", Messages(oBaton));
            Assert.DoesNotContain("completed submittal", Messages(oBaton));

            Assert.Equal(ReturnCode.Success, oSubmittal.GetInputSchema(CEnumerator.Operations.CompleteSubmittal, ref oComplete));
            oComplete.Tables["INPUT_MAIN"].Rows.Add("1", sId);
            Assert.NotEqual(ReturnCode.Success, oSubmittal.SubmittalOperations(CEnumerator.Operations.CompleteSubmittal, ref oComplete));
            Assert.Contains("the right to approve or release", Messages(oBaton));
            Grant(oBaton, CEnumerator.Objects.SUBMITTAL, (int)CEnumerator.Masters.Security.Approve);
            Assert.True(oSubmittal.SubmittalOperations(CEnumerator.Operations.CompleteSubmittal, ref oComplete) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oSubmittal.GetSubmittalDetails(int.Parse(sId), ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("2", oDetails.Tables["SUBMITTAL_HEADER"].Rows[0]["SUBMITTAL_STATUS"].ToString());
            Assert.Equal("ADMIN", oDetails.Tables["SUBMITTAL_HEADER"].Rows[0]["COMPLETED_BY"].ToString());
            // It is not completed twice (16@CSubmittal.ValidateAttachSubmittalFiles, COMPLETE_NOT_ALLOWED), nor takes files (4@CSubmittal.ValidateAttachSubmittalFiles, INVALID_STATUS).
            Assert.NotEqual(ReturnCode.Success, oSubmittal.SubmittalOperations(CEnumerator.Operations.CompleteSubmittal, ref oComplete));
            Assert.Contains("Only a submitted submittal can be completed.", Messages(oBaton));
            Assert.NotEqual(ReturnCode.Success, oSubmittal.AttachSubmittalFiles(oFiles));
            Assert.Contains("Files cannot be attached to a submittal in this status.", Messages(oBaton));
            // A completed submittal is changed no more.
            Assert.Equal(ReturnCode.Success, oSubmittal.GetInputSchema(CEnumerator.Operations.UpdateSubmittal, ref oUpdate));
            oUpdate.Tables["INPUT_MAIN"].Rows.Add("1", sId, DBNull.Value, "Updated", DBNull.Value, DBNull.Value, "", "", "", 0);
            Assert.NotEqual(ReturnCode.Success, oSubmittal.SubmittalOperations(CEnumerator.Operations.UpdateSubmittal, ref oUpdate));
            Assert.Contains("A completed submittal cannot be changed.", Messages(oBaton));
            // Nor are its files detached (DetachSubmittalFiles, BIZ_SUBMITTAL 2).
            Assert.NotEqual(ReturnCode.Success, oSubmittal.DetachSubmittalFiles(SubmittalFileDetach(sId, oDetails.Tables["FILE_DETAILS"].Rows[0]["SUBMITTAL_FILE_ID"].ToString())));
            Assert.Contains("Files cannot be detached from a submittal in this status.", Messages(oBaton));
        }


        #endregion

        /// <summary>
        /// A transmittal is created with a distribution option, an option file (DISTRIBUTION_OPTION_TRANSMITTAL keeps
        /// its type code, TRANSMITTAL_DISTRIBUTION_OPTION_FILES its id under the writers' names) and an attached file (ZENDAVO_BIZ_TRANSMITTAL
        /// #5, TRANSMITTAL_ATTACHMENT.ATTACHED_BY/ON) and read back; an update swaps the options (TRANSMITTAL #4-#8@CTransmittal.UpdateTransmittal), takes
        /// the file off (#3) and may name only the transmittal's own recipients and files (ZENDAVO_CARRIER_BIZ_TRANSMITTAL #7, #3).
        /// </summary>
        [Fact]
        public void DistributionOptionsAndAttachmentsOfATransmittalAreKeptAndChanged()
        {
            CBaton oBaton = SignedIn(70770);
            Grant(oBaton, CEnumerator.Objects.Transmittal, (int)CEnumerator.Masters.Security.Create);
            int iOrderId = PutProject(70770);
            Query("INSERT INTO ORDER_SETTINGS (ORDER_ID, ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING) SELECT {0}, 0 WHERE NOT EXISTS (SELECT 1 FROM ORDER_SETTINGS WHERE ORDER_ID = {0}) RETURNING ORDER_ID", iOrderId.ToString());
            int iDocId = PutDocument(oBaton, iOrderId);
            int iFileId = Convert.ToInt32(Scalar("SELECT FILE_ID FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString()));
            int iCad = (int)CEnumerator.DocType.CAD, iPart = (int)CEnumerator.DocType.ACADPART;
            CTransmittal oTransmittal = new CTransmittal(ref oBaton);
            string sRefNo = Unique("TR");
            DataSet oInput = TransmittalInput(oTransmittal, iOrderId, sRefNo);
            oInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Add(1, "ADMIN", (int)CTransmittal.e_MailUserType.CC_USER, 1);
            DataRow oDoc = oInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].NewRow();
            oDoc["PROCESS_ID"] = 1;
            oDoc["IDOC_ID"] = iDocId;
            oInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].Rows.Add(oDoc);
            oInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_ADD"].Rows.Add(1, iCad, 0);
            oInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Add(1, iCad, iDocId, iFileId, 1, "For CAD");
            oInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows.Add(1, iFileId, "Cover letter");
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Create, ref oInput) == ReturnCode.Success, Messages(oBaton));
            int iTransId = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"]);
            DataSet oDetails = null;
            Assert.True(oTransmittal.GetTransmittalDetails(iTransId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(iCad.ToString(), oDetails.Tables["DISTRIBUTION_OPTION"].Rows[0]["DOC_TYPE"].ToString());
            Assert.Equal(iFileId.ToString(), oDetails.Tables["DISTRIBUTION_OPTION_FILES"].Rows[0]["FILE_ID"].ToString());
            Assert.Equal("Cover letter", oDetails.Tables["ATTACHMENTS_DETAILS"].Rows[0]["DESCRIPTION"].ToString());

            DataSet oUpdate = null;
            Assert.Equal(ReturnCode.Success, oTransmittal.GetInputSchema(CEnumerator.Transmittal.Operations.Update, ref oUpdate));
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(1, iTransId, sRefNo, ((int)CEnumerator.Transmittal.Category.DISTRIBUTION).ToString(), "TRA", null, "Other options");
            oUpdate.Tables["INPUT_TRANS_MAIL_DETAILS_UPDATE"].Rows.Add(1, "ADMIN", (int)CTransmittal.e_MailUserType.CC_USER, 2);
            oUpdate.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_REMOVE"].Rows.Add(1, iCad);
            oUpdate.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_ADD"].Rows.Add(1, iPart, 1);
            oUpdate.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows.Add(1, iCad, iDocId, iFileId);
            oUpdate.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Add(1, iPart, iDocId, iFileId, 1, "For parts");
            oUpdate.Tables["INPUT_TRANS_ATTACHMENTS_REMOVE"].Rows.Add(1, iFileId);
            // The file of another document is attached in its place, with the document and revision that hold it (FMS #1).
            int iOtherDocId = PutDocument(oBaton, iOrderId);
            string sOtherFileId = Scalar("SELECT FILE_ID FROM DOC_INFO WHERE IDOC_ID = {0}", iOtherDocId.ToString()).ToString();
            oUpdate.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows.Add(1, sOtherFileId, "Revised cover letter");
            // A recipient to change who is not one of the transmittal's is refused.
            DataSet oStranger = oUpdate.Copy();
            string sStranger = Unique("DC").Replace(' ', '-');
            Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME) VALUES (70772, {0}, {0}) RETURNING USER_ID", sStranger);
            oStranger.Tables["INPUT_TRANS_MAIL_DETAILS_UPDATE"].Rows[0]["LOGIN_NAME"] = sStranger;
            oStranger.Tables["INPUT_TRANS_ATTACHMENTS_REMOVE"].Rows[0]["FILE_ID"] = iFileId + 1000;
            Assert.NotEqual(ReturnCode.Success, oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Update, ref oStranger));
            Assert.Contains("A recipient of the transmittal is not a known user.", Messages(oBaton));
            Assert.Contains("A file to remove is not attached to the transmittal.", Messages(oBaton));
            // The type has distribution options of its own, which its transmittals may not override; one not yet released (a draft,
            // TRANS_STATUS 0) may still hold fewer of them.
            Query("UPDATE ORDER_TRANSMITTAL_TYPES SET IS_OVERRIDE_DISTRIBUTION_OPTION = 0 WHERE ORDER_ID = {0} RETURNING ORDER_ID", iOrderId.ToString());
            Query("INSERT INTO ORDER_TRANS_DISTRIBUTION_OPTION (ORDER_ID, TRANS_TYPE_CODE, DOC_TYPE, NEED_REF_DOC) VALUES ({0}, 'TRA', {1}, 0), ({0}, 'TRA', {2}, 1) RETURNING ORDER_ID",
                iOrderId.ToString(), iCad.ToString(), iPart.ToString());
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Update, ref oUpdate) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oTransmittal.GetTransmittalDetails(iTransId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { iPart.ToString() }, oDetails.Tables["DISTRIBUTION_OPTION"].Rows.Cast<DataRow>().Select(r => r["DOC_TYPE"].ToString()));
            Assert.Equal(new[] { "For parts" }, oDetails.Tables["DISTRIBUTION_OPTION_FILES"].Rows.Cast<DataRow>().Select(r => r["REMARKS"].ToString()));
            Assert.Equal(new[] { "Revised cover letter" }, oDetails.Tables["ATTACHMENTS_DETAILS"].Rows.Cast<DataRow>().Select(r => r["DESCRIPTION"].ToString()));
            Assert.Equal(iOtherDocId.ToString(), Scalar("SELECT IDOC_ID FROM TRANSMITTAL_ATTACHMENT WHERE TRANS_ID = {0} AND FILE_ID = {1}", iTransId.ToString(), sOtherFileId).ToString());

            // An update giving the recipients anew writes them, and a recipient's address goes to the editor's address book
            // (TRANSMITTAL #1@CTransmittal.UpdateTransmittal, which had no text, so such an update failed).
            string sTo = Unique("TO").Replace(' ', '-');
            Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME, EMAIL_ADDRESS) VALUES (71991, {0}, {0}, {1}) RETURNING USER_ID", sTo, sTo + "@example.org");
            Assert.Equal(ReturnCode.Success, oTransmittal.GetInputSchema(CEnumerator.Transmittal.Operations.Update, ref oUpdate));
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(1, iTransId, sRefNo, ((int)CEnumerator.Transmittal.Category.DISTRIBUTION).ToString(), "TRA");
            oUpdate.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Add(1, "ADMIN", (int)CTransmittal.e_MailUserType.CC_USER, 1);
            oUpdate.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Add(1, sTo, (int)CEnumerator.Transmittal.Recipients.To, 1);
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Update, ref oUpdate) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("2", Scalar("SELECT COUNT(*) FROM TRANS_TO_CC_DL_DET WHERE TRANS_ID = {0}", iTransId.ToString()).ToString());
            Assert.Equal(Scalar("SELECT LOGIN_ID::text FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN'"), Scalar("SELECT OBJECT_ID FROM EMAIL_ADDRESS_BOOK_MST WHERE OBJECT_TYPE = {0}::int AND EMAIL_ADDRESS = {1}",
                ((int)CEnumerator.Objects.USER).ToString(), sTo + "@example.org"));

            // An update that takes off a document's files of a type (naming no file) may give one of them again.
            Assert.Equal(ReturnCode.Success, oTransmittal.GetInputSchema(CEnumerator.Transmittal.Operations.Update, ref oUpdate));
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(1, iTransId, sRefNo, ((int)CEnumerator.Transmittal.Category.DISTRIBUTION).ToString(), "TRA");
            oUpdate.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows.Add(1, iPart, iDocId, null);
            oUpdate.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Add(1, iPart, iDocId, iFileId, 1, "Parts again");
            Assert.True(oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Update, ref oUpdate) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oTransmittal.GetTransmittalDetails(iTransId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { "Parts again" }, oDetails.Tables["DISTRIBUTION_OPTION_FILES"].Rows.Cast<DataRow>().Select(r => r["REMARKS"].ToString()));
        }

        /// <summary>
        /// UpdatePackage: a reviewer and a transmittal user are added (the reviewer under the package's next sub id, PACKAGE
        /// #12@CPackage.GetPackageDetails; the transmittal users' rows merge with the package's as the create schema types them) and a user is
        /// changed; a user to change who is not one of the package's is refused (CPackage #14).
        /// </summary>
        [Fact]
        public void APackageUpdateAddsAndChangesItsUsers()
        {
            CBaton oBaton = SignedIn(70771);
            Grant(oBaton, CEnumerator.Objects.Package, (int)CEnumerator.Masters.Security.Create);
            Grant(oBaton, CEnumerator.Objects.Package, (int)CEnumerator.Masters.Security.Edit);
            int iOrderId = PutProject(70771);
            Query("INSERT INTO ORDER_SETTINGS (ORDER_ID, ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING) SELECT {0}, 0 WHERE NOT EXISTS (SELECT 1 FROM ORDER_SETTINGS WHERE ORDER_ID = {0}) RETURNING ORDER_ID", iOrderId.ToString());
            // Users with ids of this test's range, so the user id sequence that other tests draw on is left as it was.
            foreach (string[] asUser in new[] { new[] { "70773", "PKG.LEAD" }, new[] { "70774", "PKG.REV2" } })
            {
                Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME) SELECT {0}::int, {1}::varchar, {1}::varchar WHERE NOT EXISTS (SELECT 1 FROM USER_MSTR WHERE LOGIN_NAME = {1}::varchar) RETURNING USER_ID", asUser);
            }
            CPackage oPackage = new CPackage(ref oBaton);
            string sDueOn = DateTime.Today.AddDays(10).ToString("yyyy-MM-dd");
            string sNumber = GeneratedNumber(oBaton, Package);
            DataSet oInput = PackageInput(oPackage, iOrderId, sNumber, sDueOn);
            oInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"] = "PKG.LEAD";
            oInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[0]["LOGIN_NAME"] = "PKG.LEAD";
            Assert.True(oPackage.CreatePackage(ref oInput) == ReturnCode.Success, Messages(oBaton));
            string sId = oInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString();

            DataSet oUpdate = oPackage.GetSchemaUpdatePackage();
            oUpdate.Tables["INPUT_MAIN"].Rows.Add("1", sId);
            oUpdate.Tables["INPUT_PACKAGE_USERS_ADD"].Rows.Add("1", "PKG.REV2", "2", "2", sDueOn);
            oUpdate.Tables["INPUT_TRANS_USERS_ADD"].Rows.Add(1, "PKG.REV2", 1);
            Assert.True(oPackage.UpdatePackage(oUpdate) == ReturnCode.Success, Messages(oBaton));
            DataTable oUsers = Query("SELECT PACKAGE_SUB_ID, LOGIN_NAME, SEQUENCE FROM PACKAGE_USERS_HISTORY WHERE PACKAGE_ID = {0}::int ORDER BY PACKAGE_SUB_ID", sId);
            Assert.Equal(new[] { "ADMIN", "PKG.LEAD", "PKG.REV2" }, oUsers.AsEnumerable().Select(r => r["LOGIN_NAME"].ToString()));
            Assert.Equal(3, oUsers.AsEnumerable().Select(r => r["PACKAGE_SUB_ID"].ToString()).Distinct().Count());
            Assert.Equal("1", Scalar("SELECT COUNT(*) FROM PACKAGE_TRANS_USERS WHERE PACKAGE_ID = {0}::int AND LOGIN_NAME = 'PKG.REV2'", sId).ToString());

            string sSubId = oUsers.Rows[2]["PACKAGE_SUB_ID"].ToString();
            oUpdate = oPackage.GetSchemaUpdatePackage();
            oUpdate.Tables["INPUT_MAIN"].Rows.Add("1", sId);
            oUpdate.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows.Add("1", "99", "PKG.REV2", "2", "3", sDueOn);
            Assert.NotEqual(ReturnCode.Success, oPackage.UpdatePackage(oUpdate));
            Assert.Contains("A package user to be updated does not belong to the package.", Messages(oBaton));
            oUpdate.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[0]["PACKAGE_SUB_ID"] = sSubId;
            Assert.True(oPackage.UpdatePackage(oUpdate) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("3", Scalar("SELECT SEQUENCE FROM PACKAGE_USERS_HISTORY WHERE PACKAGE_ID = {0}::int AND PACKAGE_SUB_ID = {1}::int", sId, sSubId).ToString());
        }

        /// <summary>
        /// Release of a transmittal holding current and older revisions (TRANSMIT_OLD_REVISION 2, which asks RELEASE alone):
        /// RELEASE is the transmittal object type's release right (CAN_RELEASE), which a transmittal's group rights keep; refused without it.
        /// </summary>
        [Fact]
        public void ATransmittalOfBothRevisionsIsReleasedWithTheReleaseRight()
        {
            int iTransId = CreatedTransmittal(71180, out CBaton oBaton, out CTransmittal oTransmittal, out int iOrderId);
            void Right(string sValue) => Query("UPDATE SECURITY_RIGHTS SET CAN_RELEASE = {0}::int WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {1}::int AND LOGIN_NAME = 'ADMIN' RETURNING RELATED_ID",
                sValue, ((int)CEnumerator.Objects.Transmittal).ToString());
            int iDocId = PutDocument(oBaton, iOrderId);
            Attach(oTransmittal, oBaton, iTransId, iDocId);
            Query("UPDATE TRANSMITTAL_MST SET TRANSMIT_OLD_REVISION = 2 WHERE TRANS_ID = {0} RETURNING TRANS_ID", iTransId.ToString());
            // A release naming no transmittal is refused with its message (InnovaDocs 2@CTransmittal.Release, which had no text).
            DataSet oEmpty = null;
            Assert.Equal(ReturnCode.Success, oTransmittal.GetInputSchema(CEnumerator.Transmittal.Operations.Release, ref oEmpty));
            Assert.NotEqual(ReturnCode.Success, oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Release, ref oEmpty));
            Assert.Contains("The release request is incomplete", Messages(oBaton));
            Right("0");
            Assert.NotEqual(ReturnCode.Success, Release(oTransmittal, iTransId, DateTime.Today));
            Assert.Contains("the right to approve or release", Messages(oBaton));
            Grant(oBaton, CEnumerator.Objects.Transmittal, (int)CEnumerator.Masters.Security.Release);
            // A release transmittal (TRANS_CATEGORY 1) of a lifecycle status of type 1 sends documents in status 1 or 3 alone.
            Query("INSERT INTO LIFECYCLE_STATUS_MASTER (STATUS_CODE, STATUS_DESC, STATUS_TYPE) SELECT 'DC-REL1', 'Release', 1 WHERE NOT EXISTS (SELECT 1 FROM LIFECYCLE_STATUS_MASTER WHERE STATUS_CODE = 'DC-REL1') RETURNING STATUS_CODE");
            Query("UPDATE TRANSMITTAL_MST SET TRANS_CATEGORY = 1, LCS_CODE = 'DC-REL1' WHERE TRANS_ID = {0} RETURNING TRANS_ID", iTransId.ToString());
            GrantOnNode(oBaton, 2, "ADMIN", (int)CEnumerator.Document.Security.EditWorkInProgress);
            foreach (string sStatus in new[] { "2", "3" })
            {
                WorkflowTests.SetStatus(oBaton, iDocId.ToString(), int.Parse(sStatus));
                oBaton.Messages.Clear();
                Assert.NotEqual(ReturnCode.Success, Release(oTransmittal, iTransId, DateTime.Today));
                Assert.Equal(sStatus == "2", Messages(oBaton).Contains("A document is not in a status that can be released."));
            }
            // Past them, Release reads the status as the project keeps it (PROJECT #30075, ORDER_LCS): a project keeping none is refused.
            Assert.Contains("The project defines no revision series", Messages(oBaton));
            Query("INSERT INTO ORDER_LCS (ORDER_ID, STATUS_CODE, REV_SERIES_ID) VALUES ({0}::int, 'DC-REL1', 0) RETURNING ORDER_ID", iOrderId.ToString());
            // With it the release passes its checks (its document list, TRANSMITTAL #12@CTransmittal.ValidateRelease), reads the header, documents and
            // their user revisions (QMS #5/#9/#6) and is released, read back by GetTransmittalDetails.
            oBaton.Messages.Clear();
            Assert.True(Release(oTransmittal, iTransId, DateTime.Today) == ReturnCode.Success, Messages(oBaton));
            DataSet oDetails = null;
            Assert.True(oTransmittal.GetTransmittalDetails(iTransId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("1", oDetails.Tables["TRANSMITTAL_HEADER"].Rows[0]["TRANS_STATUS"].ToString());
        }

        /// <summary>
        /// CSearch.Search by content reads the server's content-search settings (ADMINISTRATION #15): with the dtSearch
        /// index (CONTENT_SEARCH_MODE 1), which the file manager does not support, the content search refuses and the search
        /// stops with its message.
        /// </summary>
        [Fact]
        public void ADocumentSearchStopsWhereItsContentSearchRefuses()
        {
            CBaton oBaton = SignedIn(72400);
            CSearch oSearch = new CSearch(ref oBaton);
            DataSet oInput = DocumentSearchInput(oSearch, "INPUT_CRITERIA_DETAILS", "DOC_NO", "none");
            oInput.Tables["INPUT_CRITERIA_DETAILS"].Rows.Clear();
            oInput.Tables["INPUT_CONTENT_SEARCH_CRITERIA_DETAILS"].Rows.Add("1", "word");
            DataSet oResults = null;
            Query("UPDATE SERVER_MST SET CONTENT_SEARCH_MODE = 1 WHERE SERVER_ID = 1 RETURNING SERVER_ID");
            try
            {
                Assert.NotEqual(ReturnCode.Success, oSearch.Search(oInput, CEnumerator.Search.SearchableObject.DOCUMENT, ref oResults, "",
                    CEnumerator.Search.SearchResultMode.Results, CEnumerator.Search.SearchType.Direct));
            }
            finally
            {
                Query("UPDATE SERVER_MST SET CONTENT_SEARCH_MODE = NULL WHERE SERVER_ID = 1 RETURNING SERVER_ID");
            }
            Assert.Contains("does not support indexed search", Messages(oBaton));
            Assert.DoesNotContain("The search failed", Messages(oBaton));
        }
    }
}
