/*
 * Exercises the exchange feature end to end against the test database. Each test gets a token from
 * Open and turns it into a signed-in CBaton with Session. It then calls CWrenchXchange, the
 * gateway or the exchange web API, and checks the outcome with SQL through Query and Scalar and
 * with Field on returned rows. Partner is a shared setup step: it enrols a partner system with the
 * exchange service and creates an origin that carries that system in its exchange details. The
 * tests share the SYS_CONFIG row, and several of them rewrite it before they read it. Distinct
 * numbers such as 17101 to 17107 and 55001 keep the rows of each test apart.
 */
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.WrenchXchange;
using Wrench_Shared;
using Xunit;
using static PelvaNix.Tests.TestSession;

namespace PelvaNix.Tests
{
    /// <summary>This system enrols in Xchange with the one-time password mailed to its organisation.</summary>
    public class XchangeTests
    {
        /// <summary>A baton signed in with the token, as a gateway would sign it in before the business call.</summary>
        /// <summary>A partner organisation: its system enrolled with the exchange service, and an origin keeping that system in its
        /// exchange details, made by ManageOrigin as an administrator makes it.</summary>
        private static int Partner(CBaton oBaton, string sSystem)
        {
            // The enrolment goes to the exchange service first, with partition key "s1", row key
            // sSystem and status 1. ManageOrigin then creates an origin whose exchange details
            // name the same system. That lets inbox and outbox rows show the organisation as
            // "Partner " plus the system id.
            AssertSucceeded(new Wrench_Utilities.CWebAPIManager(ref oBaton).Post<XchangeEnrollmentRequest, ProcessResponse>("Enrollment/EnrollWrenchXchange", new XchangeEnrollmentRequest
            {
                xchangeEnrollment = new List<XchangeEnrollment> { new XchangeEnrollment { partitionKey = "s1", rowKey = sSystem, organisationName = "Partner " + sSystem, status = 1 } }
            }));
            // Spaces are stripped from the Unique value before it is used as ORIGIN_CODE.
            // PROCESS_ID and OPERATION_ID are both 1 on the origin and on its exchange details.
            ProcessResponse oOrigin = new GateWay.CMaster().ManageOrigin(new Wrench_DataContract.Master.OriginMasterRequest { Token = oBaton.msToken, originMaster = new List<Wrench_DataContract.Master.OriginMaster> {
                new Wrench_DataContract.Master.OriginMaster { PROCESS_ID = 1, OPERATION_ID = 1, ORIGIN_TYPE = 0, ORIGIN_CODE = Unique("X").Replace(" ", ""), ORIGIN_NAME = "Partner " + sSystem,
                    originWrenchXchangeDetails = new Wrench_DataContract.Master.OriginWrenchXchangeDetails { OPERATION_ID = 1, SYSTEM_ID = sSystem, STATUS = "1", SERVER_URL = "http://localhost/" + sSystem } } } });
            AssertSucceeded(oOrigin);
            // The first ObjectInfo entry carries the new origin's id. The transmittal test makes
            // this id the ORIGIN_ID of a recipient user.
            return oOrigin.ObjectInfo[0].ObjectId;
        }

        /// <summary>
        /// ManageLogin fills the baton from the token. The bIdle flag it writes by ref is not
        /// looked at. Asserting Success here keeps a failed sign-in from showing up later as a
        /// confusing business-call failure.
        /// </summary>
        private static CBaton Session(string sToken)
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            return oBaton;
        }
        [Fact]
        public void SystemEnrolsWithItsOneTimePasswordAndReadsItsStateBack()
        {
            PelvaNix.StandIns.CStandIns.EnsureStarted();
            // Clearing WRENCH_XCHANGE_ENABLED puts the system back in the unenrolled state,
            // because another test sets it to 2.
            Query("UPDATE SYS_CONFIG SET WRENCH_XCHANGE_ENABLED = 0 RETURNING SYSTEM_ID");
            string sToken = Open(17101);
            // The organisation's name and e-mail address are system settings (CONFIG_MSTR 902/903 over SYS_CONFIG).
            Assert.Equal(1, new GateWay.CUtility().SaveControlSettings(new ControlSettingRequest { Token = sToken, oControlSettings = new List<ControlSetting> { new ControlSetting { PROCESS_ID = 1,
                oControlSettingMain = new ControlSettingMain { OBJECT_ID = 0, OBJECT_TYPE_ID = (int)CEnumerator.Objects.SYSTEM },
                oConfig = new List<Config> { new Config { CONFIG_ID = 902, VALUE = "Tests" }, new Config { CONFIG_ID = 903, VALUE = "xchange@localhost" } } } } }).ProcessDetails.Last().ProcessStatus);
            // The baton is built only after the organisation settings are saved. The OTP request
            // below reads the e-mail address stored under setting 903.
            CBaton oBaton = Session(sToken);
            CWrenchXchange oXchange = new CWrenchXchange(ref oBaton);

            // The OTP is stored under the organisation address set above. The test reads the
            // newest one back by the highest OTP_ID, so older OTPs from earlier runs are ignored.
            Assert.True(oXchange.GetEnrollWrenchXchangeOTP() == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            string sOTP = Scalar("SELECT OTP FROM WRENCH_OTP WHERE AUTHENTICATION_ID = 'xchange@localhost' ORDER BY OTP_ID DESC LIMIT 1").ToString();

            // Appending "9" makes an OTP that cannot match. The call must fail and leave a message
            // that mentions the one-time password.
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oXchange.EnrollWrenchXchange(new EnrollWrenchXchange { OTP = sOTP + "9" }));
            Assert.Contains(oBaton.Messages, m => m.ToString().Contains("one-time password"));
            // Messages are cleared so the failure text of the next assert shows only what the real
            // enrolment reports.
            oBaton.Messages.Clear();

            Assert.True(oXchange.EnrollWrenchXchange(new EnrollWrenchXchange { OTP = sOTP }) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The operator is mailed for approval (operation 145, saved on a background task).
            object oSubject = null;
            // Polls up to 40 times, 250 ms apart, which is about ten seconds, because the approval
            // mail is written on a background task. The Sleep sits in the loop's increment, so it
            // runs after every pass, including the one that finds the row.
            for (int iTry = 0; iTry < 40 && oSubject == null; iTry++, System.Threading.Thread.Sleep(250))
                oSubject = Scalar("SELECT B.SUBJECT FROM MAIL_BOX B JOIN MAIL_RECIPIENTS_EXTERNAL R ON R.MAIL_ID = B.MAIL_ID WHERE B.OPERATION_ID = 145 AND R.EXTERNAL_EMAIL_ID = 'xchange-operator@localhost'");
            // If no mail appears within the 40 tries, oSubject is still null and this assert
            // fails.
            Assert.Equal("Xchange enrolment for approval", oSubject);
            DataResponse oRead = new DataResponse();
            // Reading the details back shows that a valid OTP leaves WRENCH_XCHANGE_ENABLED at the
            // approved state. The value is compared as a string because Field returns it untyped.
            Assert.True(oXchange.GetWrenchXchangeDetails(new DataRequest(), ref oRead) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(((int)CEnumerator.State.STATUS_WRENCH_XCHANGE_APPROVED).ToString(), Field(oRead.DataList["WRENCH_XCHANGE_DETAILS"].Single(), "WRENCH_XCHANGE_ENABLED").ToString());
        }
        [Fact]
        public void PropertyMappingIsAddedChangedAndRemoved()
        {
            CBaton oBaton = Session(Open(17102));
            CWrenchXchange oXchange = new CWrenchXchange(ref oBaton);
            // One AddRecord call creates the mapping header, which holds the source and
            // destination properties, and its two value rows, 11 to Approved and 12 to Rejected.
            WrenchXchangePropertyMapping oMap = new WrenchXchangePropertyMapping
            {
                OPERATION_ID = (int)CEnumerator.ModificationMode.AddRecord, OBJECT_TYPE = 171, SOURCE_SYSTEM_ID = 17102, SOURCE_PROPERTY_ID = 5, SOURCE_PROPERTY_TYPE = 1,
                DESTINATION_PROPERTY_ID = 7, DESTINATION_PROPERTY_TYPE = 1,
                wrenchXchangePropertyMappingValues = new List<WrenchXchangePropertyMappingValue>
                {
                    new WrenchXchangePropertyMappingValue { OPERATION_ID = (int)CEnumerator.ModificationMode.AddRecord, SOURCE_VALUE = "11", DESTINATION_VALUE = "Approved" },
                    new WrenchXchangePropertyMappingValue { OPERATION_ID = (int)CEnumerator.ModificationMode.AddRecord, SOURCE_VALUE = "12", DESTINATION_VALUE = "Rejected" }
                }
            };
            // The save writes the new PROPERTY_MAP_ID back into oMap, which the next line reads.
            Assert.True(oXchange.ManageWrenchXchangePropertyMapping(oMap) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            string sMap = oMap.PROPERTY_MAP_ID.ToString();
            // The header row has a null MAP_DTL_ID, and NULLS FIRST puts it at row 0. The value
            // rows follow in MAP_DTL_ID order, giving three rows: header, Approved, Rejected. So
            // row 2 is the Rejected value.
            System.Data.DataTable oRows = Query("SELECT MAP_DTL_ID, SOURCE_VALUE, DESTINATION_VALUE, DESTINATION_PROPERTY_ID FROM WRENCH_XCHANGE_PROPERTY_MAP WHERE PROPERTY_MAP_ID = {0}::int ORDER BY MAP_DTL_ID NULLS FIRST", sMap);
            Assert.Equal(3, oRows.Rows.Count);
            Assert.Equal("7", oRows.Rows[0]["DESTINATION_PROPERTY_ID"].ToString());
            Assert.Equal("Rejected", oRows.Rows[2]["DESTINATION_VALUE"].ToString());

            // iSecond is the detail id of the Rejected row, which the edit below targets.
            int iSecond = System.Convert.ToInt32(oRows.Rows[2]["MAP_DTL_ID"]);
            // The edit changes the header's destination property from 7 to 8 and only one value
            // row. The detail row is found by MAP_DTL_ID, not by its source value.
            WrenchXchangePropertyMapping oChange = new WrenchXchangePropertyMapping
            {
                OPERATION_ID = (int)CEnumerator.ModificationMode.EditRecord, PROPERTY_MAP_ID = oMap.PROPERTY_MAP_ID, DESTINATION_PROPERTY_ID = 8,
                wrenchXchangePropertyMappingValues = new List<WrenchXchangePropertyMappingValue>
                {
                    new WrenchXchangePropertyMappingValue { OPERATION_ID = (int)CEnumerator.ModificationMode.EditRecord, MAP_DTL_ID = iSecond, DESTINATION_VALUE = "Declined" }
                }
            };
            Assert.True(oXchange.ManageWrenchXchangePropertyMapping(oChange) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The header is the row of this map whose MAP_DTL_ID is null.
            Assert.Equal("8", Scalar("SELECT DESTINATION_PROPERTY_ID FROM WRENCH_XCHANGE_PROPERTY_MAP WHERE PROPERTY_MAP_ID = {0}::int AND MAP_DTL_ID IS NULL", sMap).ToString());
            Assert.Equal("Declined", Scalar("SELECT DESTINATION_VALUE FROM WRENCH_XCHANGE_PROPERTY_MAP WHERE MAP_DTL_ID = {0}::int", iSecond.ToString()).ToString());

            // A delete that carries only PROPERTY_MAP_ID must remove the header and every value
            // row. The query below finds no row left for the map.
            Assert.True(oXchange.ManageWrenchXchangePropertyMapping(new WrenchXchangePropertyMapping { OPERATION_ID = (int)CEnumerator.ModificationMode.DeleteRecord, PROPERTY_MAP_ID = oMap.PROPERTY_MAP_ID }) == CEnumerator.ReturnCode.Success);
            Assert.Empty(Query("SELECT 1 FROM WRENCH_XCHANGE_PROPERTY_MAP WHERE PROPERTY_MAP_ID = {0}::int", sMap).Rows);
        }
        [Fact]
        public void RequestFromAPartnerShowsInTheInboxAndHistory()
        {
            PelvaNix.StandIns.CStandIns.EnsureStarted();
            // The code has the form "300-<unique>-17103", matching objectType 300 and source
            // system 17103. sSystem is this system's id, used as the target.
            string sSystem = Scalar("SELECT SYSTEM_ID FROM SYS_CONFIG").ToString(), sCode = "300-" + Unique("T").Replace(" ", "") + "-17103";
            CBaton oBaton = Session(Open(17103));
            // The partner is enrolled so the inbox can show its organisation name. The origin id
            // it returns is not needed here.
            Partner(oBaton, "17103");
            // The partner system sends a request to this one through the exchange service.
            ProcessResponse oSent = new Wrench_Utilities.CWebAPIManager(ref oBaton).Post<XchangeInfoRequest, ProcessResponse>("Xchange/CreateXchangeRequest", new XchangeInfoRequest
            {
                xchangeInfo = new List<XchangeInfo> { new XchangeInfo { rowKey = sCode, partitionKey = "17103-" + sSystem, sourceSystemId = "17103", targetSystemId = sSystem,
                    objectType = 300, objectId = 17103, objectRefNo = "TR-17103", status = 1 } }
            });
            // The request went from 17103 to this system with status 1. Its partition key joins
            // source and target with a hyphen.
            AssertSucceeded(oSent);


            CWrenchXchange oXchange = new CWrenchXchange(ref oBaton);
            // An empty DataRequest lists the whole inbox. Success is judged by the baton holding
            // no messages.
            DataResponse oInbox = oXchange.FetchXChangeInbox(new DataRequest());
            Assert.True(oBaton.Messages.Count == 0, string.Join(" | ", oBaton.Messages));
            // Single by rowKey picks this run's request out of any others in the inbox.
            List<BaseDataType> oReceived = oInbox.DataList["XchangeInfo"].Single(r => Field(r, "rowKey").ToString() == sCode);
            Assert.Equal("Partner 17103", Field(oReceived, "OrganizationName").ToString());
            // Status 1 is shown as "Import Pending", and the organisation name comes from the
            // partner's enrolment.
            Assert.Equal("Import Pending", Field(oReceived, "StatusDesc").ToString());

            // Only checks that the outbox answers with its table key. This system has sent nothing
            // in this test.
            Assert.True(oXchange.GetXChangeOutbox(new DataRequest()).DataList.ContainsKey("WRENCH_XCHANGE_DETAILS"), string.Join(" | ", oBaton.Messages));
            DataResponse oHistory = oXchange.GetXChangeHistory(new DataRequest());
            // The history lists the same code with the partner origin's name, so the origin made
            // by Partner is joined in.
            List<BaseDataType> oSeen = oHistory.DataList["WRENCH_XCHANGE_HISTORY_DETAILS"].Single(r => Field(r, "XCHANGE_CODE").ToString() == sCode);
            Assert.Equal("Partner 17103", Field(oSeen, "ORIGIN_NAME").ToString());
            DataRequest oItem = new DataRequest();
            oItem.objectProperties.Add(new ObjectProperty { PROPERTY = "XCHANGE_CODE", PROPERTY_VALUE = sCode });
            // Item details are asked for by XCHANGE_CODE as an object property and report 17103 as
            // the source system.
            Assert.Equal("17103", Field(oXchange.GetXChangeHistoryItemDetails(oItem).DataList["WRENCH_XCHANGE_DETAILS"].Single(), "SOURCE_SYSTEM_ID").ToString());

            // UpdateXChange answers OperationSuccessful, not Success. Setting status 2 turns the
            // inbox description into "Imported".
            Assert.Equal(CEnumerator.ReturnCode.OperationSuccessful, oXchange.UpdateXChange(new XchangeInfo { rowKey = sCode, status = 2 }));
            DataRequest oByCode = new DataRequest();
            oByCode.objectProperties.Add(new ObjectProperty { PROPERTY = "XCHANGE_CODE", PROPERTY_VALUE = sCode });
            Assert.Equal("Imported", Field(oXchange.FetchXChangeInbox(oByCode).DataList["XchangeInfo"].Single(), "StatusDesc").ToString());

            // The request is taken in as a document: the receipt links it, and a link to no document is refused.
            Query("INSERT INTO DOC_INFO (IDOC_ID) VALUES (17103) ON CONFLICT DO NOTHING RETURNING IDOC_ID");
            // The link points at document 17103, which the insert above makes sure exists. ON
            // CONFLICT lets the test run again without failing.
            XchangeObjectLink oLink = new XchangeObjectLink { XCHANGE_CODE = sCode, SOURCE_OBJECT_ID = 5, SOURCE_OBJECT_TYPE = 300, SOURCE_OBJECT_REV_NO_VALUE = "A",
                DESTINATION_OBJECT_ID = 17103, DESTINATION_OBJECT_TYPE = (int)CEnumerator.Objects.DOCUMENT };
            // The return value is ignored here; an empty message list is what counts as success.
            oXchange.UpdateXChangeReceiptDetails(new List<XchangeObjectLink> { oLink });
            Assert.True(oBaton.Messages.Count == 0, string.Join(" | ", oBaton.Messages));
            DataRequest oReceipts = new DataRequest();
            // Receipts are found through a filter criterion, an exact string match on
            // XCHANGE_CODE, not through an object property.
            oReceipts.filterCriteria.Add(new FilterCriteria { PROPERTY = "XCHANGE_CODE", PROPERTY_VALUE = sCode, OPERATOR = (int)CEnumerator.Utilities.Operator.EqualTo, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.String });
            DataResponse oLinks = oXchange.GetXChangeReceiptDetails(oReceipts);
            Assert.True(oBaton.Messages.Count == 0, string.Join(" | ", oBaton.Messages));
            Assert.Equal("17103", Field(oLinks.DataList["WRENCH_XCHANGE_OBJECT_LINK"].Single(), "DESTINATION_OBJECT_ID").ToString());
            // No document has a negative id, so saving the changed link must be refused with a
            // "does not exist" message.
            oLink.DESTINATION_OBJECT_ID = -17103;
            oXchange.UpdateXChangeReceiptDetails(new List<XchangeObjectLink> { oLink });
            Assert.Contains(oBaton.Messages, m => m.ToString().Contains("does not exist"));
        }
        [Fact]
        public void ReceiptLinkSavedAndRemovedAnswersSuccess()
        {
            // The instance is thrown away; only its construction runs before its static helpers
            // are used.
            new DocumentTests();
            CDocument oDocument = DocumentTests.SignedIn(17105, out CBaton oBaton);
            System.Data.DataSet oAdd = DocumentTests.AddInput(oDocument, Unique("XR"));
            Assert.True(oDocument.AddDocument(ref oAdd) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The new document's id is read back from the INPUT_MAIN table that AddDocument fills
            // in.
            int iDocId = System.Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
            oBaton.Messages.Clear();
            CWrenchXchange oXchange = new CWrenchXchange(ref oBaton);
            string sCode = "300-" + Unique("R").Replace(" ", "") + "-17105";
            // The link is saved with OPERATION_ID left at its default and must answer
            // OperationSuccessful.
            Assert.Equal(CEnumerator.ReturnCode.OperationSuccessful, oXchange.UpdateXChangeReceiptDetails(new List<XchangeObjectLink> { new XchangeObjectLink { XCHANGE_CODE = sCode,
                SOURCE_OBJECT_ID = 5, SOURCE_OBJECT_TYPE = 300, SOURCE_OBJECT_REV_NO_VALUE = "A", DESTINATION_OBJECT_ID = iDocId, DESTINATION_OBJECT_TYPE = (int)CEnumerator.Objects.DOCUMENT } }));
            DataRequest oReceipts = new DataRequest();
            oReceipts.filterCriteria.Add(new FilterCriteria { PROPERTY = "XCHANGE_CODE", PROPERTY_VALUE = sCode, OPERATOR = (int)CEnumerator.Utilities.Operator.EqualTo, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.String });
            // The id of the saved link is read back so the removal below can name it.
            int iLink = System.Convert.ToInt32(Field(oXchange.GetXChangeReceiptDetails(oReceipts).DataList["WRENCH_XCHANGE_OBJECT_LINK"].Single(), "XCHANGE_OBJECT_LINK_ID"));

            // OPERATION_ID 2 with only the link id removes the link, and this also answers
            // OperationSuccessful.
            Assert.Equal(CEnumerator.ReturnCode.OperationSuccessful, oXchange.UpdateXChangeReceiptDetails(new List<XchangeObjectLink> { new XchangeObjectLink { OPERATION_ID = 2, XCHANGE_OBJECT_LINK_ID = iLink } }));
            DataResponse oLeft = oXchange.GetXChangeReceiptDetails(oReceipts);
            Assert.True(oBaton.Messages.Count == 0, string.Join(" | ", oBaton.Messages));
            // After removal the table may be missing or empty, and the assert accepts either.
            Assert.False(oLeft.DataList.ContainsKey("WRENCH_XCHANGE_OBJECT_LINK") && oLeft.DataList["WRENCH_XCHANGE_OBJECT_LINK"].Count > 0);
        }
        [Fact]
        public void TransmittalSentToAnEnrolledPartnerShowsInTheOutbox()
        {
            PelvaNix.StandIns.CStandIns.EnsureStarted();
            // Sets the organisation name, the e-mail address and an enabled state of 2 directly,
            // and returns this system's id for the exchange code.
            string sSystem = Scalar("UPDATE SYS_CONFIG SET ORGANISATION_NAME = 'Tests', ORG_EMAIL = 'xchange@localhost', WRENCH_XCHANGE_ENABLED = 2 RETURNING SYSTEM_ID").ToString();
            // The partner system has enrolled with the exchange service and is kept as an origin's exchange details; the
            // transmittal (TransmittalOperations Create) goes to a user of that origin.
            int iPartner = Partner(Session(Open(55002)), "55001");
            string sRecipient = Unique("P").Replace(" ", "");
            // The recipient is a user of the partner origin. Their login name is a unique value
            // without spaces and is passed on as the transmittal's recipient.
            Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME, ORIGIN_ID) VALUES (55001, {0}, {0}, {1}::int) RETURNING USER_ID", sRecipient, iPartner.ToString());
            Query("INSERT INTO ORDER_SETTINGS (ORDER_ID, ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING) VALUES (55001, 0) RETURNING ORDER_ID");
            // CreatedTransmittal gives the transmittal id, a baton signed in for it, and the order
            // it belongs to.
            string sTransId = DocControlTests.CreatedTransmittal(55001, out CBaton oBaton, out CTransmittal oTransmittal, out int iOrderId, sRecipient).ToString();

            CWrenchXchange oXchange = new CWrenchXchange(ref oBaton);
            Assert.True(oXchange.CreateXchangeRequest(new XchangeDetail { OBJECT_ID = int.Parse(sTransId), OBJECT_TYPE = (int)CEnumerator.ObjectType.Transmittal }) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The exchange code joins the transmittal type's number, the transmittal id and this
            // system's id with hyphens. For transmittal 42 on system 9 it is the type number, then
            // 42, then 9.
            string sCode = (int)CEnumerator.ObjectType.Transmittal + "-" + sTransId + "-" + sSystem;
            List<BaseDataType> oSent = oXchange.GetXChangeOutbox(new DataRequest()).DataList["WRENCH_XCHANGE_DETAILS"].Single(r => Field(r, "XCHANGE_CODE").ToString() == sCode);
            Assert.Equal("Partner 55001", Field(oSent, "ORIGIN_NAME").ToString());
            // Sending sets the transmittal's XCHANGE_STATUS to 3.
            Assert.Equal("3", Scalar("SELECT XCHANGE_STATUS FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}::int", sTransId).ToString());

            // The request's files are sent again through the file share; a file the request does not carry is refused.
            int iXchange = System.Convert.ToInt32(Field(oSent, "XCHANGE_ID"));
            // The sent request carries one file row, and the resend below names that file.
            int iFile = System.Convert.ToInt32(Scalar("SELECT FILE_ID FROM WRENCH_XCHANGE_FILE_INFO WHERE XCHANGE_ID = {0}::int", iXchange.ToString()));
            // With no WHERE clause this blanks the URL and status of every file row. So only the
            // resend can give this request's file a URL again.
            Query("UPDATE WRENCH_XCHANGE_FILE_INFO SET FILE_URL = NULL, STATUS = 0 RETURNING FILE_ID");
            oBaton.Messages.Clear();
            Assert.True(oXchange.ManageXChangeFiles(new XchangeFileManage { XCHANGE_ID = iXchange, FILE_ID = new List<int> { iFile } }) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // COALESCE turns a null URL into an empty string, so NotEqual to "" proves that a URL
            // was written.
            Assert.NotEqual("", Scalar("SELECT COALESCE(FILE_URL, '') FROM WRENCH_XCHANGE_FILE_INFO WHERE XCHANGE_ID = {0}::int", iXchange.ToString()).ToString());
            // iFile + 1000 is not a file of this request, so the resend is refused and gives a
            // message saying so.
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oXchange.ManageXChangeFiles(new XchangeFileManage { XCHANGE_ID = iXchange, FILE_ID = new List<int> { iFile + 1000 } }));
            Assert.Contains(oBaton.Messages, m => m.ToString().Contains("not one of the files"));

            oBaton.Messages.Clear();
            // Object id 0 must be refused with some message. The missing transmittal 55099 below
            // must give the exact not-found text.
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oXchange.CreateXchangeRequest(new XchangeDetail { OBJECT_ID = 0, OBJECT_TYPE = (int)CEnumerator.ObjectType.Transmittal }));
            Assert.NotEmpty(oBaton.Messages);
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oXchange.CreateXchangeRequest(new XchangeDetail { OBJECT_ID = 55099, OBJECT_TYPE = (int)CEnumerator.ObjectType.Transmittal }));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "The transmittal to send was not found.");
        }
        [Fact]
        public void RegisteredCustomApiRunsItsMethodAndAnUnknownCodeIsRefused()
        {
            // Registers CWrenchXchange.GetXChangeHistory as custom API config 17104. The
            // registration below grants it to the ADMIN login.
            Query("INSERT INTO WEI_CONFIG (WEI_CONFIG_ID, WEI_SRV_CLASS_NAME, WEI_SRV_METHOD_NAME, WEI_SRV_MODULE_ID) VALUES (17104, 'CWrenchXchange', 'GetXChangeHistory', 0) RETURNING WEI_CONFIG_ID");
            Query("INSERT INTO WEI_REGISTRATION (REGISTRATION_ID, WEI_CONFIG_ID, LOGIN_NAME) VALUES (17104, 17104, 'ADMIN') RETURNING REGISTRATION_ID");
            string sToken = Open(17104);
            CBaton oBaton = Session(sToken);
            CUtility oUtility = new CUtility(ref oBaton);
            // The registration code is the encrypted string of login name and registration id
            // joined by a colon.
            string sCode = new Wrench_Utilities.CCryptography(ref oBaton).EncryptString("ADMIN:17104");

            // Invoking the code runs the registered method, so the answer carries the history
            // table.
            DataResponse oRan = oUtility.InvokeCustomAPI(new CustomAPI { REGISTRATION_CODE = sCode, TOKEN = sToken });
            Assert.True(oBaton.Messages.Count == 0, string.Join(" | ", oBaton.Messages));
            Assert.True(oRan.DataList.ContainsKey("WRENCH_XCHANGE_HISTORY_DETAILS"));

            // Registration 17199 was never inserted, so the same call must report that it is not
            // active.
            oUtility.InvokeCustomAPI(new CustomAPI { REGISTRATION_CODE = new Wrench_Utilities.CCryptography(ref oBaton).EncryptString("ADMIN:17199"), TOKEN = sToken });
            Assert.Contains(oBaton.Messages, m => m.ToString().Contains("not active"));
        }
        /// <summary>
        /// FetchXChangeInboxItemDetails answers the requests of a code that are sent to this system: a partner's request
        /// to another system is left out.
        /// </summary>
        [Fact]
        public void InboxItemDetailsLeaveOutARequestToAnotherSystem()
        {
            PelvaNix.StandIns.CStandIns.EnsureStarted();
            string sSystem = Scalar("SELECT SYSTEM_ID FROM SYS_CONFIG").ToString(), sCode = "300-" + Unique("T").Replace(" ", "") + "-17107";
            CBaton oBaton = Session(Open(17107));
            CWrenchXchange oXchange = new CWrenchXchange(ref oBaton);
            // fSentTo posts a request from system 17107 to sTarget with the given row key. It then
            // asks for inbox item details by that code and returns them.
            System.Func<string, string, DataResponse> fSentTo = (sRowKey, sTarget) =>
            {
                AssertSucceeded(new Wrench_Utilities.CWebAPIManager(ref oBaton).Post<XchangeInfoRequest, ProcessResponse>("Xchange/CreateXchangeRequest", new XchangeInfoRequest
                {
                    xchangeInfo = new List<XchangeInfo> { new XchangeInfo { rowKey = sRowKey, partitionKey = "17107-" + sTarget, sourceSystemId = "17107", targetSystemId = sTarget, objectType = 300, objectId = 17107, status = 1 } }
                }));
                DataRequest oItem = new DataRequest();
                oItem.objectProperties.Add(new ObjectProperty { PROPERTY = "XCHANGE_CODE", PROPERTY_VALUE = sRowKey });
                return oXchange.FetchXChangeInboxItemDetails(oItem);
            };
            // Sent to this system, the code yields exactly one row, and its target is this system.
            Assert.Equal(sSystem, Field(Assert.Single(fSentTo(sCode, sSystem).DataList["XchangeInfo"]), "targetSystemId").ToString());
            // The second code, sent to system 17199, yields an empty list under the XchangeInfo
            // key rather than a missing key.
            Assert.Empty(fSentTo(sCode + "-2", "17199").DataList["XchangeInfo"]);
            Assert.True(oBaton.Messages.Count == 0, string.Join(" | ", oBaton.Messages));
        }
    }
}
