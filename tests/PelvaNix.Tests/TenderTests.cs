using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Tender;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Tenders: CTender behind the licence check, on a session from TestSession.Open.</summary>
    public class TenderTests
    {
        /// <summary>A session of ADMIN on the given login id and a project made as ProjectTests makes one.</summary>
        internal static (CBaton, string, int) TenderProject(int iLoginId)
        {
            string sToken = Open(iLoginId);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            int iNode = ProjectTests.ProjectNode(iLoginId, oBaton);
            // Drafting a request for tender needs the project right TenderRFTCreator: ADMIN is given it on the project's node.
            GrantOnNode(oBaton, iNode, "ADMIN", (int)CEnumerator.Project.Security.TenderRFTCreator);
            int iOrderId = ProjectTests.CreatedProject(oBaton, iNode, Unique("P53"));
            return (oBaton, sToken, iOrderId);
        }

        internal static string Said(CBaton oBaton)
        {
            return string.Join(" | ", oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>
        /// Two tenders drafted on a project are read back through GetTenderList and GetTenderDetails;
        /// a tender on an unknown project is refused.
        /// </summary>
        [Fact]
        public void TwoDraftTendersOfAProjectAreListedAndReadBackAndAnUnknownProjectIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId) = TenderProject(34000);
            CTender oTender = new CTender(ref oBaton);
            Tender oFirst = new Tender { PROCESS_ID = 1, tenderDetails = new TenderDetails { ORDER_ID = iOrderId, CATEGORY = (int)CEnumerator.Category.RFT, TENDER_REF_NO = Unique("T53"), TENDER_DESCRIPTION = "Earthworks", BID_SUBMISSION_DATE = DateTime.Today.AddDays(10), BID_OPENING_DATE = DateTime.Today.AddDays(12) }, tenderSettings = new TenderSettings { BID_INVITATION_MANDATORY = 1 } };
            // The second is of category REOI (2), drafted under TenderPreMeetingCreator, the right to add tenders as for RFT (1).
            Tender oSecond = new Tender { PROCESS_ID = 2, tenderDetails = new TenderDetails { ORDER_ID = iOrderId, CATEGORY = (int)CEnumerator.Category.REOI, TENDER_REF_NO = Unique("T53"), TENDER_DESCRIPTION = "Steelwork" }, tenderSettings = new TenderSettings() };
            Assert.True(oTender.DraftTender(oFirst) == ReturnCode.Success, Said(oBaton));
            Assert.True(oTender.DraftTender(oSecond) == ReturnCode.Success, Said(oBaton));

            DataResponse oList = oTender.GetTenderList(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            Assert.True(oList?.DataList != null, Said(oBaton));
            Assert.Equal(new[] { "Earthworks", "Steelwork" }, oList.DataList["TENDER_LIST"].Select(r => Field(r, "TENDER_DESCRIPTION").ToString()).OrderBy(s => s));
            DataResponse oDetails = oTender.GetTenderDetails(Request(sToken, ("TENDER_ID", (long)oFirst.tenderDetails.TENDER_ID.Value), ("INT_REV_NO", 0L), ("TENDER_PROPERTIES", Enumerable.Range(1, 9).ToList())));
            Assert.True(oDetails?.DataList != null && oDetails.DataList.ContainsKey("TENDER_DETAILS"), Said(oBaton) + " " + string.Join(",", oDetails?.DataList?.Keys ?? new List<string>().AsEnumerable()));
            Assert.Equal(oFirst.tenderDetails.TENDER_REF_NO, Field(Assert.Single(oDetails.DataList["TENDER_DETAILS"]), "TENDER_REF_NO").ToString());
            // A request without TENDER_PROPERTIES reads every section.
            Assert.Equal(oFirst.tenderDetails.TENDER_REF_NO, Field(Assert.Single(oTender.GetTenderDetails(Request(sToken, ("TENDER_ID", (long)oFirst.tenderDetails.TENDER_ID.Value), ("INT_REV_NO", 0L))).DataList["TENDER_DETAILS"]), "TENDER_REF_NO").ToString());

            // RemoveTender takes the second tender away with its settings and lists: the list keeps the first.
            Assert.True(oTender.RemoveTender(new Tender { PROCESS_ID = 2, tenderDetails = new TenderDetails { TENDER_ID = oSecond.tenderDetails.TENDER_ID } }) == ReturnCode.Success, Said(oBaton));
            oList = oTender.GetTenderList(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            Assert.Equal("Earthworks", Field(Assert.Single(oList.DataList["TENDER_LIST"]), "TENDER_DESCRIPTION").ToString());
            // IsTenderAdministrativeUser (asked by ADMIN, an administrator): the manager of another project only, who may edit
            // that project, is no administrative user of this project's tenders; made a resource of this project, he is.
            string sEditor = Unique("E53").Replace(" ", "");
            // A fixed id of this test's range, as CreateUser takes its ids from another source than USER_MSTR's own sequence.
            Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME) VALUES (34010, {0}, {0}) RETURNING USER_ID", sEditor);
            ProjectTests.CreatedProject(oBaton, Convert.ToInt32(Scalar("SELECT GENO_KEY FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iOrderId.ToString())), Unique("P53"), r => r["PROJECT_MANAGER"] = sEditor);
            Func<string> fAdministrative = () => Field(Assert.Single(oTender.IsTenderAdministrativeUser(Request(sToken, ("ORDER_ID", (long)iOrderId), ("LOGIN_NAME", sEditor))).DataList["ADMINISTRATIVE_SETTING"]), "STATUS").ToString();
            Assert.Equal("0", fAdministrative());
            CProjects oProjects = new CProjects(ref oBaton);
            Assert.True(oProjects.ManageResource(ProjectTests.ResourcesInput(oProjects, iOrderId, new[] { sEditor })) == ReturnCode.Success, Said(oBaton));
            Assert.Equal("1", fAdministrative());

            oBaton.Messages.Clear();
            Tender oLost = new Tender { PROCESS_ID = 3, tenderDetails = new TenderDetails { ORDER_ID = -34000, CATEGORY = (int)CEnumerator.Category.RFT, TENDER_DESCRIPTION = "Nowhere" } };
            Assert.NotEqual(ReturnCode.Success, oTender.DraftTender(oLost));
            Assert.Null(oLost.tenderDetails.TENDER_ID);
            Assert.Contains("The project of the tender was not found.", Said(oBaton));
            // An expression of interest drafted without settings takes the project's defaults.
            Assert.True(oTender.DraftTender(new Tender { PROCESS_ID = 4, tenderDetails = new TenderDetails { ORDER_ID = iOrderId, CATEGORY = (int)CEnumerator.Category.REOI, TENDER_REF_NO = Unique("T53"), TENDER_DESCRIPTION = "Fencing" } }) == ReturnCode.Success, Said(oBaton));
        }

        /// <summary>
        /// A drafted tender with vendors on it is published (its status is read back through GetTenderDetails) and
        /// gets a management team; a vendor without contact and a second entry of a team member are refused.
        /// </summary>
        [Fact]
        public void ADraftedTenderIsPublishedAndGetsATeamAndReadBack()
        {
            (CBaton oBaton, string sToken, int iOrderId) = TenderProject(63800);
            CTender oTender = new CTender(ref oBaton);
            Query("INSERT INTO CURRENCY_MASTER (CURRENCY_ID, CURRENCY_CODE, DESCRIPTION) VALUES (69240, 'S53', 'S53') ON CONFLICT DO NOTHING RETURNING CURRENCY_ID");
            Tender oDraft = new Tender { PROCESS_ID = 1, tenderDetails = new TenderDetails { ORDER_ID = iOrderId, CATEGORY = (int)CEnumerator.Tender.Category.OPEN, TENDER_REF_NO = Unique("P53"), TENDER_DESCRIPTION = "Paving", BID_SUBMISSION_DATE = DateTime.Today.AddDays(10), BID_OPENING_DATE = DateTime.Today.AddDays(12), CURRENCY_ID = 69240 } };
            Assert.True(oTender.DraftTender(oDraft) == ReturnCode.Success, Said(oBaton));
            string sTenderId = oDraft.tenderDetails.TENDER_ID.Value.ToString();
            // Two vendors (origins as VendorTests makes them), each with a contact user that has a mail address.
            int[] aiVendors = Enumerable.Range(0, 2).Select(i => Convert.ToInt32(Scalar("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME, ORIGIN, DEFAULT_USER_ID) SELECT greatest(coalesce(max(ORIGIN_ID), 0) + 1, 63800), {0}, 1, {1}::int FROM ORIGIN RETURNING ORIGIN_ID", Unique("Vendor"), Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, EXT_MAIL_ID) VALUES ({0}, {0}, {1}) RETURNING USER_ID", Unique("V53").Replace(" ", ""), "vendor@example.com").ToString()))).ToArray();
            Assert.True(oTender.ManageVendor(aiVendors.Select(v => new TenderVendor { OPERATION_ID = (int)CEnumerator.Tender.Operation.COPY_VENDORS, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = v }).ToList()) == ReturnCode.Success, Said(oBaton));
            oBaton.Messages.Clear();
            Tender oPublish = new Tender { tenderDetails = new TenderDetails { TENDER_ID = oDraft.tenderDetails.TENDER_ID }, tenderMail = new TenderMail { SUBJECT = "Invitation", MESSAGE = "Please bid" }, tenderVendor = aiVendors.Select(v => new TenderVendor { OPERATION_ID = CEnumerator.WorkFlow.TENDER_PUBLISH, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = v }).ToList() };
            // ManageBOQ puts three BOQ items on the draft (a line each), changes one and takes the third off again;
            // GetTenderDetails reads the two lines back.
            int[] aiItems = new[] { 2m, 5m, 7m }.Select(dQty => Convert.ToInt32(Scalar("INSERT INTO BOQ_ITEM_DTL (BOQ_ITEM_ID, BOQ_ITEM_CODE, BOQ_ITEM_DESCRIPTION, QTY) SELECT greatest(coalesce(max(BOQ_ITEM_ID), 0) + 1, 63800), {0}, {0}, {1}::numeric FROM BOQ_ITEM_DTL RETURNING BOQ_ITEM_ID", Unique("Item"), dQty.ToString()))).ToArray();
            Assert.True(oTender.ManageBOQ(aiItems.Select(i => new TenderBOQ { OPERATION_ID = (int)CEnumerator.OperationLogic.OperationTypes.NEW_DELETE_RECORD, TENDER_ID = oDraft.tenderDetails.TENDER_ID, BOQ_ITEM_ID = i }).ToList()) == ReturnCode.Success, Said(oBaton));
            DataResponse Details() => oTender.GetTenderDetails(Request(sToken, ("TENDER_ID", (long)oDraft.tenderDetails.TENDER_ID.Value), ("INT_REV_NO", 0L), ("TENDER_PROPERTIES", Enumerable.Range(1, 12).ToList())));
            int[] aiLines = Details().DataList["BOQ_DETAILS"].Select(r => Convert.ToInt32(Field(r, "TENDER_BOQ_ID"))).ToArray();
            Assert.Equal(3, aiLines.Length);
            Assert.True(oTender.ManageBOQ(new List<TenderBOQ> { new TenderBOQ { OPERATION_ID = (int)CEnumerator.OperationLogic.OperationTypes.MODIFY_RECORD, TENDER_BOQ_ID = aiLines[0] } }) == ReturnCode.Success, Said(oBaton));
            Assert.True(oTender.ManageBOQ(new List<TenderBOQ> { new TenderBOQ { OPERATION_ID = (int)CEnumerator.OperationLogic.OperationTypes.DELETERECORD, TENDER_BOQ_ID = aiLines[2] } }) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(aiItems.Take(2), Details().DataList["BOQ_DETAILS"].Select(r => Convert.ToInt32(Field(r, "BOQ_ITEM_ID"))));
            // A line of an unknown tender is refused.
            Assert.NotEqual(ReturnCode.Success, oTender.ManageBOQ(new List<TenderBOQ> { new TenderBOQ { OPERATION_ID = (int)CEnumerator.OperationLogic.OperationTypes.NEW_DELETE_RECORD, TENDER_ID = -63800, BOQ_ITEM_ID = aiItems[0] } }));
            oBaton.Messages.Clear();
            // Publishing to a vendor that has no contact user is refused, and the tender stays a draft.
            int iNoContact = Convert.ToInt32(Scalar("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME, ORIGIN) SELECT greatest(coalesce(max(ORIGIN_ID), 0) + 1, 63800), {0}, 1 FROM ORIGIN RETURNING ORIGIN_ID", Unique("Vendor")));
            Assert.True(oTender.ManageVendor(new List<TenderVendor> { new TenderVendor { OPERATION_ID = (int)CEnumerator.Tender.Operation.COPY_VENDORS, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = iNoContact } }) == ReturnCode.Success, Said(oBaton));
            Tender oRefused = new Tender { tenderDetails = new TenderDetails { TENDER_ID = oDraft.tenderDetails.TENDER_ID }, tenderMail = oPublish.tenderMail, tenderVendor = oPublish.tenderVendor.Append(new TenderVendor { OPERATION_ID = CEnumerator.WorkFlow.TENDER_PUBLISH, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = iNoContact }).ToList() };
            Assert.NotEqual(ReturnCode.OK, oTender.PublishTender(oRefused));
            Assert.Contains("has no contact user", Said(oBaton));
            Assert.NotEqual(((int)CEnumerator.Tender.TenderStatus.Published).ToString(), Scalar("SELECT TENDER_STATUS::text FROM TENDER_DTL WHERE TENDER_ID = {0}::int", sTenderId));
            // So is a vendor that is not on the tender, named after one that is.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.OK, oTender.PublishTender(new Tender { tenderDetails = oPublish.tenderDetails, tenderMail = oPublish.tenderMail, tenderVendor = oPublish.tenderVendor.Take(1).Append(new TenderVendor { OPERATION_ID = CEnumerator.WorkFlow.TENDER_PUBLISH, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = -63800 }).ToList() }));
            Assert.Contains("has no contact user", Said(oBaton));
            oBaton.Messages.Clear();
            // UpdateTender changes the draft's description (UpdateTenderProperties) and bidding instruction (UpdateTenderSettings),
            // read back by GetTenderDetails, and configures the submission reminder (a notification of the tender, every 3 days);
            // a reference number that another tender of the project has is refused.
            Assert.True(oTender.UpdateTender(new Tender { tenderDetails = new TenderDetails { TENDER_ID = oDraft.tenderDetails.TENDER_ID, TENDER_DESCRIPTION = "Paving and kerbs" },
                tenderSettings = new TenderSettings { TENDER_ID = oDraft.tenderDetails.TENDER_ID, BIDDING_INSTRUCTION = "Sealed bids", REMINDER_MAIL_DAYS = 3 } }) == ReturnCode.Success, Said(oBaton));
            Assert.True(oBaton.Messages.Count == 0, Said(oBaton));
            Assert.Equal(3m, Convert.ToDecimal(Scalar("SELECT DURATION FROM NOTIFICATION_CONFIG WHERE OBJECT_TYPE = {0}::int AND OBJECT_ID = {1}::int AND NOTIFICATION_EVENT_TYPE = {2}::int",
                ((int)CEnumerator.Objects.TENDER).ToString(), sTenderId, ((int)CEnumerator.NotificationEventType.TenderReminderMail).ToString())));
            // A second change of the reminder's day count alone (no template given) changes the configured notification.
            Assert.True(oTender.UpdateTenderSettings(new Tender { tenderSettings = new TenderSettings { TENDER_ID = oDraft.tenderDetails.TENDER_ID, REMINDER_MAIL_DAYS = 5 } }) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(5m, Convert.ToDecimal(Scalar("SELECT DURATION FROM NOTIFICATION_CONFIG WHERE OBJECT_TYPE = {0}::int AND OBJECT_ID = {1}::int AND NOTIFICATION_EVENT_TYPE = {2}::int",
                ((int)CEnumerator.Objects.TENDER).ToString(), sTenderId, ((int)CEnumerator.NotificationEventType.TenderReminderMail).ToString())));
            Assert.Equal("Paving and kerbs", Field(Assert.Single(Details().DataList["TENDER_DETAILS"]), "TENDER_DESCRIPTION").ToString());
            Assert.Equal("Sealed bids", Field(Assert.Single(Details().DataList["BID_SETTINGS"]), "BIDDING_INSTRUCTION").ToString());
            Tender oTaken = new Tender { PROCESS_ID = 2, tenderDetails = new TenderDetails { ORDER_ID = iOrderId, CATEGORY = (int)CEnumerator.Tender.Category.OPEN, TENDER_REF_NO = Unique("P53"), TENDER_DESCRIPTION = "Kerbs" } };
            Assert.True(oTender.DraftTender(oTaken) == ReturnCode.Success, Said(oBaton));
            Assert.NotEqual(ReturnCode.Success, oTender.UpdateTenderProperties(new Tender { tenderDetails = new TenderDetails { TENDER_ID = oDraft.tenderDetails.TENDER_ID, TENDER_REF_NO = oTaken.tenderDetails.TENDER_REF_NO } }));
            Assert.Contains("already used by another tender", Said(oBaton));
            oBaton.Messages.Clear();
            // A request for tender (category 1, with a specialisation: master data) is drafted; the draft changes its settings under UPDATE_PROPOSED_CONTRACT_TENDER, the right to edit tenders; refused without it.
            Query("INSERT INTO SPECIALISATION_MASTER (SPECIALISATION_ID, SPECIALISATION_NAME) VALUES (63800, 'Paving') ON CONFLICT DO NOTHING RETURNING SPECIALISATION_ID");
            Tender oOther = new Tender { PROCESS_ID = 4, tenderDetails = new TenderDetails { ORDER_ID = iOrderId, CATEGORY = (int)CEnumerator.Category.RFT, TENDER_REF_NO = Unique("P53"), TENDER_DESCRIPTION = "Kerbs", BID_SUBMISSION_DATE = DateTime.Today.AddDays(10), BID_OPENING_DATE = DateTime.Today.AddDays(12), CURRENCY_ID = 69240 }, tenderSpecialisation = new List<TenderSpecialisation> { new TenderSpecialisation { SPECIALISATION_ID = 63800 } } };
            Assert.True(oTender.DraftTender(oOther) == ReturnCode.Success, Said(oBaton));
            string sOtherId = oOther.tenderDetails.TENDER_ID.Value.ToString();
            Tender oCategory1 = new Tender { tenderSettings = new TenderSettings { TENDER_ID = oOther.tenderDetails.TENDER_ID, BIDDING_INSTRUCTION = "Two envelopes" } };
            Assert.NotEqual(ReturnCode.Success, oTender.UpdateTenderSettings(oCategory1));
            Assert.Contains("right to edit tenders", Said(oBaton));
            GrantOnNode(oBaton, Convert.ToInt32(Scalar("SELECT GENO_KEY FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iOrderId.ToString())), "ADMIN", (int)CEnumerator.Project.Security.TenderRFTCreator, (int)CEnumerator.Project.Security.UPDATE_PROPOSED_CONTRACT_TENDER);
            oBaton.Messages.Clear();
            Assert.True(oTender.UpdateTenderSettings(oCategory1) == ReturnCode.Success, Said(oBaton));
            Assert.Equal("Two envelopes", Scalar("SELECT BIDDING_INSTRUCTION FROM TENDER_SETTINGS WHERE TENDER_ID = {0}::int", sOtherId));
            // The settings put a user on the tender's internal distribution list; a user who does not exist is refused.
            Func<int, Tender> fDistribution = iUser => new Tender { tenderSettings = oCategory1.tenderSettings, tenderInternalDistribtionList = new List<TenderInternalDistribtionList> { new TenderInternalDistribtionList { OPERATION_ID = 15, USER_ID = iUser } } };
            Assert.True(oTender.UpdateTenderSettings(fDistribution(oBaton.iUserId)) == ReturnCode.Success, Said(oBaton));
            Assert.NotEqual(ReturnCode.Success, oTender.UpdateTenderSettings(fDistribution(-63800)));
            Assert.Contains("internal distribution list does not exist", Said(oBaton));
            Assert.Equal(oBaton.iUserId.ToString(), Scalar("SELECT string_agg(USER_ID::text, ' ') FROM TENDER_INT_DISTRIBUTION_LIST WHERE TENDER_ID = {0}::int AND USER_ID IN ({1}::int, -63800)", sOtherId, oBaton.iUserId.ToString()));
            oBaton.Messages.Clear();
            // A project tender (category 2) is changed under the right to update the project's details, the project's Edit right
            // (ProjectDetailsTab), which ADMIN holds on the project's node.
            Tender oReverse = new Tender { PROCESS_ID = 3, tenderDetails = new TenderDetails { ORDER_ID = iOrderId, CATEGORY = 2, TENDER_REF_NO = Unique("P53"), TENDER_DESCRIPTION = "Reverse", SESSION_TIME = "30", MIN_BID_DECREMENT = 1, MAX_BID_DECREMENT = 5, BID_START_DATE = DateTime.Today.AddDays(2), BID_END_DATE = DateTime.Today.AddDays(3), CURRENCY_ID = 69240 }, tenderSettings = new TenderSettings() };
            Assert.True(oTender.DraftTender(oReverse) == ReturnCode.Success, Said(oBaton));
            Assert.True(oTender.UpdateTenderProperties(new Tender { tenderDetails = new TenderDetails { TENDER_ID = oReverse.tenderDetails.TENDER_ID, TENDER_DESCRIPTION = "Reverse auction" } }) == ReturnCode.Success, Said(oBaton));
            Assert.Equal("Reverse auction", Scalar("SELECT TENDER_DESCRIPTION FROM TENDER_DTL WHERE TENDER_ID = {0}::int", oReverse.tenderDetails.TENDER_ID.ToString()));
            // Its settings, guarded as a site visit's (UPDATE_PROPOSED_CONTRACT_SITEVISIT), change under the same right to edit tenders.
            Assert.True(oTender.UpdateTenderSettings(new Tender { tenderSettings = new TenderSettings { TENDER_ID = oReverse.tenderDetails.TENDER_ID, BIDDING_INSTRUCTION = "Site visit first" } }) == ReturnCode.Success, Said(oBaton));
            Assert.Equal("Site visit first", Scalar("SELECT BIDDING_INSTRUCTION FROM TENDER_SETTINGS WHERE TENDER_ID = {0}::int", oReverse.tenderDetails.TENDER_ID.ToString()));
            // ManageTenderBidEvaluators adds a bid evaluator to the draft (operation 49, the literal it adds with) under the project object type's
            // Edit right (MODIFY_TENDER_MANAGEMENT_TEAM; refused without it); GetTenderDetails reads it back.
            List<TenderBidEvaluators> loEvaluators = new List<TenderBidEvaluators> { new TenderBidEvaluators { OPERATION_ID = (int)CEnumerator.Tender.TenderBidEvaluatorsOperations.INSERT, TENDER_ID = oDraft.tenderDetails.TENDER_ID, USER_ID = oBaton.iUserId } };
            // Other tests grant ADMIN that right at master level (ProjectResourceTests): it is taken away first.
            Query("UPDATE SECURITY_RIGHTS SET CAN_EDIT = 0 WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0}::int AND LOGIN_NAME = 'ADMIN' RETURNING RELATED_ID", ((int)CEnumerator.Objects.PROJECT).ToString());
            Assert.NotEqual(ReturnCode.Success, oTender.ManageTenderBidEvaluators(loEvaluators));
            Assert.Contains("right to edit", Said(oBaton));
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.PROJECT, "ADMIN", (int)CEnumerator.Masters.Security.Edit);
            Assert.True(oTender.ManageTenderBidEvaluators(loEvaluators) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(oBaton.iUserId, Convert.ToInt32(Field(Assert.Single(Details().DataList["TENDER_BID_EVALUATORS"]), "USER_ID")));
            // SubmitTender submits the draft (an open tender asks no project right; read back by GetTenderDetails); a second
            // submit of the submitted tender changes nothing and is refused, as the code has it, without a message.
            Tender oSubmit = new Tender { tenderDetails = new TenderDetails { TENDER_ID = oDraft.tenderDetails.TENDER_ID } };
            Assert.True(oTender.SubmitTender(oSubmit) == ReturnCode.Success, Said(oBaton));
            Assert.Equal((int)CEnumerator.Tender.TenderStatus.Submitted, Convert.ToInt32(Field(Assert.Single(Details().DataList["TENDER_DETAILS"]), "TENDER_STATUS")));
            Assert.NotEqual(ReturnCode.Success, oTender.SubmitTender(oSubmit));
            // Publishing changes the status of the submitted tender, ready for publishing.
            Assert.True(oTender.PublishTender(oPublish) == ReturnCode.OK, Said(oBaton));
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT count(*) FROM TENDER_VENDORS WHERE TENDER_ID = {0}::int AND VENDOR_STATUS = {1}::int", sTenderId, ((int)CEnumerator.Tender.TenderVendorStatus.Tender_Published).ToString())));
            DataResponse oDetails = oTender.GetTenderDetails(Request(sToken, ("TENDER_ID", (long)oDraft.tenderDetails.TENDER_ID.Value), ("INT_REV_NO", 0L), ("TENDER_PROPERTIES", Enumerable.Range(1, 9).ToList())));
            Assert.True(oDetails?.DataList != null, Said(oBaton));
            Assert.Equal((int)CEnumerator.Tender.TenderStatus.Published, Convert.ToInt32(Field(Assert.Single(oDetails.DataList["TENDER_DETAILS"]), "TENDER_STATUS")));
            Assert.Equal(oBaton.iUserId, Convert.ToInt32(Scalar("SELECT PUBLISHED_BY FROM TENDER_DTL WHERE TENDER_ID = {0}::int", sTenderId)));
            // ManageTenderAttachments refuses a draft; it takes an open one, the published tender (Open, which RePublishTender
            // writes with the publisher as PublishTender writes Published); GetTenderDetails reads the attachment back.
            Func<int?, List<TenderAttachment>> fAddendum = iTender => new List<TenderAttachment> { new TenderAttachment { OPERATION_ID = (int)CEnumerator.Operations.ADD, TENDER_ID = iTender, SOURCE = (int)CEnumerator.TenderAttachmentSourceType.Addenda, ATTACHMENT_DESCRIPTION = "Addendum 1", CATEGORY = 1, FILE_ID = 63800, FILE_NAME = "addendum.pdf" } };
            List<TenderAttachment> oAttachments = fAddendum(oDraft.tenderDetails.TENDER_ID);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oTender.ManageTenderAttachments(fAddendum(oTaken.tenderDetails.TENDER_ID)));
            Assert.Contains("present status", Said(oBaton));
            oBaton.Messages.Clear();
            // An addendum without a description is refused with its message.
            Assert.NotEqual(ReturnCode.Success, oTender.ManageTenderAttachments(new List<TenderAttachment> { new TenderAttachment { OPERATION_ID = (int)CEnumerator.Operations.ADD, TENDER_ID = oDraft.tenderDetails.TENDER_ID, SOURCE = (int)CEnumerator.TenderAttachmentSourceType.Addenda, CATEGORY = 1, FILE_ID = 63800, FILE_NAME = "addendum.pdf" } }));
            Assert.Contains("An addendum of the tender needs a description.", Said(oBaton));
            oBaton.Messages.Clear();
            Assert.True(oTender.ManageTenderAttachments(oAttachments) == ReturnCode.Success, Said(oBaton));
            oDetails = oTender.GetTenderDetails(Request(sToken, ("TENDER_ID", (long)oDraft.tenderDetails.TENDER_ID.Value), ("INT_REV_NO", 0L), ("TENDER_PROPERTIES", Enumerable.Range(1, 12).ToList())));
            Assert.True(oDetails?.DataList != null, Said(oBaton));
            Assert.Equal("Addendum 1", Field(Assert.Single(oDetails.DataList["TENDER_ATTACHMENTS"]), "ATTACHMENT_DESCRIPTION").ToString());
            // The add is logged in the tender's operation log, on the tender, naming the attachment.
            string sAttachmentId = Scalar("SELECT TENDER_ATTACHMENT_ID::text FROM TENDER_ATTACHMENTS WHERE TENDER_ID = {0}::int", sTenderId).ToString();
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT count(*) FROM TENDER_OPERATION_LOG WHERE OPERATION_LOG_ID > 0 AND TENDER_ID = {0}::int AND OPERATION_TYPE = {1}::int AND LOG_DESCRIPTION = {2}", sTenderId, ((int)CEnumerator.Operations.INSERT).ToString(), "TENDER_ID = " + sTenderId + " AND TENDER_ATTACHMENT_ID = " + sAttachmentId)));
            // An UPDATE (the validation's EDIT) changes the description.
            Assert.True(oTender.ManageTenderAttachments(new List<TenderAttachment> { new TenderAttachment { OPERATION_ID = (int)CEnumerator.Operations.UPDATE, TENDER_ATTACHMENT_ID = int.Parse(sAttachmentId), ATTACHMENT_DESCRIPTION = "Addendum 1a" } }) == ReturnCode.Success, Said(oBaton));
            Assert.Equal("Addendum 1a", Scalar("SELECT ATTACHMENT_DESCRIPTION FROM TENDER_ATTACHMENTS WHERE TENDER_ID = {0}::int", sTenderId));
            // ManageTenderManagementTeam puts a project resource on the tender's management team; GetTenderDetails reads it back.
            oBaton.Messages.Clear();
            Assert.True(oTender.ManageTenderManagementTeam(new List<TenderManagementTeam> { new TenderManagementTeam { OPERATION_ID = (int)CEnumerator.Tender.Operation.ADD_TENDER_MANAGEMENT_TEAM, TENDER_ID = oDraft.tenderDetails.TENDER_ID, USER_ID = oBaton.iUserId } }) == ReturnCode.Success, Said(oBaton));
            Assert.True(oBaton.Messages.Count == 0, Said(oBaton));
            oDetails = oTender.GetTenderDetails(Request(sToken, ("TENDER_ID", (long)oDraft.tenderDetails.TENDER_ID.Value), ("INT_REV_NO", 0L), ("TENDER_PROPERTIES", Enumerable.Range(1, 12).ToList())));
            Assert.Equal(oBaton.iUserId, Convert.ToInt32(Field(Assert.Single(oDetails.DataList["TENDER_MANAGEMENT_TEAM_DETAILS"]), "USER_ID")));
            // The same user again is refused.
            Assert.NotEqual(ReturnCode.Success, oTender.ManageTenderManagementTeam(new List<TenderManagementTeam> { new TenderManagementTeam { OPERATION_ID = (int)CEnumerator.Tender.Operation.ADD_TENDER_MANAGEMENT_TEAM, TENDER_ID = oDraft.tenderDetails.TENDER_ID, USER_ID = oBaton.iUserId } }));
            Assert.Contains("already on the management team", Said(oBaton));
            // A DELETE entry (the writer's UPDATE, TENDER #2033) takes the member off the team; GetTenderDetails no longer lists it.
            oBaton.Messages.Clear();
            Assert.True(oTender.ManageTenderManagementTeam(new List<TenderManagementTeam> { new TenderManagementTeam { OPERATION_ID = (int)CEnumerator.Tender.Operation.DELETE_TENDER_MANAGEMENT_TEAM, TENDER_ID = oDraft.tenderDetails.TENDER_ID, USER_ID = oBaton.iUserId } }) == ReturnCode.Success, Said(oBaton));
            oDetails = oTender.GetTenderDetails(Request(sToken, ("TENDER_ID", (long)oDraft.tenderDetails.TENDER_ID.Value), ("INT_REV_NO", 0L), ("TENDER_PROPERTIES", Enumerable.Range(1, 12).ToList())));
            Assert.True(oDetails?.DataList != null, Said(oBaton));
            Assert.False(oDetails.DataList.ContainsKey("TENDER_MANAGEMENT_TEAM_DETAILS") && oDetails.DataList["TENDER_MANAGEMENT_TEAM_DETAILS"].Count > 0);
            // A request that adds ADMIN and a vendor's user and takes the vendor's user off again checks ADMIN alone: it is taken.
            int iAdd = (int)CEnumerator.Tender.Operation.ADD_TENDER_MANAGEMENT_TEAM, iOther = Convert.ToInt32(Scalar("SELECT DEFAULT_USER_ID FROM ORIGIN WHERE ORIGIN_ID = {0}::int", aiVendors[0].ToString()));
            Assert.True(oTender.ManageTenderManagementTeam(new[] { (iAdd, oBaton.iUserId), (iAdd, iOther), ((int)CEnumerator.Tender.Operation.DELETE_TENDER_MANAGEMENT_TEAM, iOther) }.Select(t => new TenderManagementTeam { OPERATION_ID = t.Item1, TENDER_ID = oDraft.tenderDetails.TENDER_ID, USER_ID = t.Item2 }).ToList()) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(oBaton.iUserId, Convert.ToInt32(Field(Assert.Single(Details().DataList["TENDER_MANAGEMENT_TEAM_DETAILS"]), "USER_ID")));
            // The tender of category 2 is published as ValidatePublishTender's approval (its literals: 1 a tender, 2 an approval),
            // under the right to publish tenders on the project's node and only in negotiation, the submitted status (SubmitTender
            // under RevTenderSubmit) that PublishTender publishes from; its vendors are then Tender_Published. Without the right,
            // and as a draft, it is refused.
            string sReverseId = oReverse.tenderDetails.TENDER_ID.Value.ToString();
            Assert.True(oTender.ManageVendor(aiVendors.Select(v => new TenderVendor { OPERATION_ID = (int)CEnumerator.Tender.Operation.COPY_VENDORS, TENDER_ID = oReverse.tenderDetails.TENDER_ID, ORIGIN_ID = v }).ToList()) == ReturnCode.Success, Said(oBaton));
            Assert.True(oTender.ManageBOQ(new List<TenderBOQ> { new TenderBOQ { OPERATION_ID = (int)CEnumerator.OperationLogic.OperationTypes.NEW_DELETE_RECORD, TENDER_ID = oReverse.tenderDetails.TENDER_ID, BOQ_ITEM_ID = aiItems[0] } }) == ReturnCode.Success, Said(oBaton));
            Tender oPublishReverse = new Tender { tenderDetails = new TenderDetails { TENDER_ID = oReverse.tenderDetails.TENDER_ID }, tenderMail = oPublish.tenderMail, tenderVendor = aiVendors.Select(v => new TenderVendor { OPERATION_ID = CEnumerator.WorkFlow.TENDER_PUBLISH, TENDER_ID = oReverse.tenderDetails.TENDER_ID, ORIGIN_ID = v }).ToList() };
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.OK, oTender.PublishTender(oPublishReverse));
            Assert.Contains("right to publish tenders", Said(oBaton));
            GrantOnNode(oBaton, Convert.ToInt32(Scalar("SELECT GENO_KEY FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iOrderId.ToString())), "ADMIN", (int)CEnumerator.Project.Security.TenderRFTCreator, (int)CEnumerator.Project.Security.PUBLISHTENDER,
                (int)CEnumerator.Project.Security.RevTenderSubmit);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.OK, oTender.PublishTender(oPublishReverse));
            Assert.Contains("only in negotiation", Said(oBaton));
            Assert.True(oTender.SubmitTender(new Tender { tenderDetails = new TenderDetails { TENDER_ID = oReverse.tenderDetails.TENDER_ID } }) == ReturnCode.Success, Said(oBaton));
            oBaton.Messages.Clear();
            Assert.True(oTender.PublishTender(oPublishReverse) == ReturnCode.OK, Said(oBaton));
            Assert.Equal(((int)CEnumerator.Tender.TenderStatus.Published).ToString(), Scalar("SELECT TENDER_STATUS::text FROM TENDER_DTL WHERE TENDER_ID = {0}::int", sReverseId));
            // The tender of category 1 is published once its vendors are invited (InviteTender, before its submission) and it is
            // submitted (TenderSubmit, the right RevTenderSubmit maps to): ValidatePublishTender refuses its draft and takes the submitted tender.
            Assert.True(oTender.ManageVendor(aiVendors.Select(v => new TenderVendor { OPERATION_ID = (int)CEnumerator.Tender.Operation.COPY_VENDORS, TENDER_ID = oOther.tenderDetails.TENDER_ID, ORIGIN_ID = v }).ToList()) == ReturnCode.Success, Said(oBaton));
            Assert.True(oTender.ManageBOQ(new List<TenderBOQ> { new TenderBOQ { OPERATION_ID = (int)CEnumerator.OperationLogic.OperationTypes.NEW_DELETE_RECORD, TENDER_ID = oOther.tenderDetails.TENDER_ID, BOQ_ITEM_ID = aiItems[1] } }) == ReturnCode.Success, Said(oBaton));
            Assert.True(oTender.InviteTender(new Tender { tenderDetails = new TenderDetails { TENDER_ID = oOther.tenderDetails.TENDER_ID }, tenderMail = oPublish.tenderMail, tenderVendor = aiVendors.Select(v => new TenderVendor { OPERATION_ID = 17, TENDER_ID = oOther.tenderDetails.TENDER_ID, ORIGIN_ID = v }).ToList() }) == ReturnCode.Success, Said(oBaton));
            Tender oPublishOther = new Tender { tenderDetails = new TenderDetails { TENDER_ID = oOther.tenderDetails.TENDER_ID }, tenderMail = oPublish.tenderMail, tenderVendor = aiVendors.Select(v => new TenderVendor { OPERATION_ID = CEnumerator.WorkFlow.TENDER_PUBLISH, TENDER_ID = oOther.tenderDetails.TENDER_ID, ORIGIN_ID = v }).ToList() };
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.OK, oTender.PublishTender(oPublishOther));
            Assert.True(oTender.SubmitTender(new Tender { tenderDetails = new TenderDetails { TENDER_ID = oOther.tenderDetails.TENDER_ID } }) == ReturnCode.Success, Said(oBaton));
            Assert.True(oTender.PublishTender(oPublishOther) == ReturnCode.OK, Said(oBaton));
            Assert.Equal(((int)CEnumerator.Tender.TenderStatus.Published).ToString(), Scalar("SELECT TENDER_STATUS::text FROM TENDER_DTL WHERE TENDER_ID = {0}::int", sOtherId));
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT count(*) FROM TENDER_VENDORS WHERE TENDER_ID = {0}::int AND VENDOR_STATUS = {1}::int", sReverseId, ((int)CEnumerator.Tender.TenderVendorStatus.Tender_Published).ToString())));
            // RePublishTender's check reads the tender's status, submission date and project and each vendor (CTENDER #10/#9/#11):
            // a tender whose bids were opened (GetTenderComparisonDetails), republished to a vendor without contact, is refused
            // and keeps its status; republished to its two vendors, they are invited to quote again (their bids revised).
            Assert.NotNull(oTender.GetTenderComparisonDetails(Request(sToken, ("TENDER_ID", (long)oDraft.tenderDetails.TENDER_ID.Value), ("COMPARISON_PROPERTIES", Newtonsoft.Json.Linq.JArray.FromObject(new[] { 3 })))));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oTender.RePublishTender(oRefused));
            Assert.Contains("has no admin (default) user", Said(oBaton));
            oBaton.Messages.Clear();
            Assert.True(oTender.RePublishTender(new Tender { tenderDetails = oPublish.tenderDetails, tenderMail = oPublish.tenderMail, tenderVendor = aiVendors.Select(v => new TenderVendor { OPERATION_ID = (int)CEnumerator.Tender.OPERATIONS.VendorResponsibility_Provide_Quote, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = v }).ToList() }) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(aiVendors.Select(v => v + ":" + (int)CEnumerator.Vendor.VendorStatus.QuoteInvitationPending), Details().DataList["VENDOR_DETAILS"].Where(r => aiVendors.Contains(Convert.ToInt32(Field(r, "ORIGIN_ID")))).Select(r => Field(r, "ORIGIN_ID") + ":" + Field(r, "VENDOR_STATUS")));
            // ObsoleteTender obsoletes the published category-1 tender under the project right ManageCostTender (the right to obsolete
            // tenders): refused without it; with it the tender is Obsoleted, read back by GetTenderList.
            Tender oObsolete = new Tender { tenderDetails = new TenderDetails { TENDER_ID = oOther.tenderDetails.TENDER_ID } };
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oTender.ObsoleteTender(oObsolete));
            Assert.Contains("obsolete", Said(oBaton));
            GrantOnNode(oBaton, Convert.ToInt32(Scalar("SELECT GENO_KEY FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iOrderId.ToString())), "ADMIN", (int)CEnumerator.Project.Security.TenderRFTCreator, (int)CEnumerator.Project.Security.PUBLISHTENDER, (int)CEnumerator.Project.Security.ManageCostTender);
            oBaton.Messages.Clear();
            Assert.True(oTender.ObsoleteTender(oObsolete) == ReturnCode.Success, Said(oBaton));
            Assert.Equal((int)CEnumerator.Tender.TenderStatus.Obsoleted, Convert.ToInt32(Field(oTender.GetTenderList(Request(sToken, ("ORDER_ID", (long)iOrderId))).DataList["TENDER_LIST"].First(r => Convert.ToInt32(Field(r, "TENDER_ID")) == oOther.tenderDetails.TENDER_ID), "TENDER_STATUS")));
            Assert.Equal(((int)CEnumerator.TenderStatus.BID_OPENED).ToString(), Scalar("SELECT TENDER_STATUS::text FROM TENDER_DTL WHERE TENDER_ID = {0}::int", sTenderId));
            // ReviseTender copies the tender (bids opened, Ready) into its next revision: GetTenderRevisions lists both, and
            // GetTenderDetails reads the new revision and the earlier one; the obsoleted tender cannot be revised.
            Assert.True(oTender.ReviseTender(new Tender { tenderDetails = new TenderDetails { TENDER_ID = oDraft.tenderDetails.TENDER_ID } }) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(new[] { 1, 0 }, oTender.GetTenderRevisions(Request(sToken, ("TENDER_ID", (long)oDraft.tenderDetails.TENDER_ID.Value))).DataList["TENDER_REVISION"].Select(r => Convert.ToInt32(Field(r, "INT_REV_NO"))));
            DataResponse Revision(long iRevision) => oTender.GetTenderDetails(Request(sToken, ("TENDER_ID", (long)oDraft.tenderDetails.TENDER_ID.Value), ("INT_REV_NO", iRevision), ("TENDER_PROPERTIES", Enumerable.Range(1, 12).ToList())));
            Assert.Equal("01", Field(Assert.Single(Revision(1).DataList["TENDER_DETAILS"]), "REVISION").ToString());
            Assert.Equal((int)CEnumerator.TenderStatus.BID_OPENED, Convert.ToInt32(Field(Assert.Single(Revision(0).DataList["TENDER_DETAILS"]), "TENDER_STATUS")));
            Assert.NotEqual(ReturnCode.Success, oTender.ReviseTender(oObsolete));
            Assert.Contains("cannot be revised", Said(oBaton));
        }

        /// <summary>
        /// Three vendors (origins made as VendorTests makes them) are put on an open tender by ManageVendor; two accept
        /// its invitation and bid (one changes its bid), the third declines; GetLiveBidSessionDetail and the bid comparison
        /// read the bids back; a reverse auction is published, accepted and bid on, and its bid room (enter, exit), session and closing run. A second bid, a change of an unknown bid, a bid on a
        /// closed tender and a bid on an unknown tender are refused.
        /// </summary>
        [Fact]
        public void VendorsOnATenderBidAndTheBidsAreReadBackAndABidOnAnUnknownTenderIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId) = TenderProject(61100);
            CTender oTender = new CTender(ref oBaton);
            Query("INSERT INTO CURRENCY_MASTER (CURRENCY_ID, CURRENCY_CODE, DESCRIPTION) VALUES (61100, 'T54', 'T54') ON CONFLICT DO NOTHING RETURNING CURRENCY_ID");
            Tender oDraft = new Tender { PROCESS_ID = 1, tenderDetails = new TenderDetails { ORDER_ID = iOrderId, CATEGORY = (int)CEnumerator.Tender.Category.OPEN, TENDER_REF_NO = Unique("T54"), TENDER_DESCRIPTION = "Roofing", BID_SUBMISSION_DATE = DateTime.Today.AddDays(10), BID_OPENING_DATE = DateTime.Today.AddDays(12), CURRENCY_ID = 61100 } };
            Assert.True(oTender.DraftTender(oDraft) == ReturnCode.Success, Said(oBaton));
            string sTenderId = oDraft.tenderDetails.TENDER_ID.Value.ToString();
            int[] aiVendors = Enumerable.Range(0, 2).Select(i => Convert.ToInt32(Scalar("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME, ORIGIN, DEFAULT_USER_ID) SELECT greatest(coalesce(max(ORIGIN_ID), 0) + 1, 61100), {0}, 1, {1}::int FROM ORIGIN RETURNING ORIGIN_ID", Unique("Vendor"), Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, EXT_MAIL_ID) VALUES ({0}, {0}, {1}) RETURNING USER_ID", Unique("V54").Replace(" ", ""), "vendor@example.com").ToString()))).ToArray();
            int iDecliner = Convert.ToInt32(Scalar("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME, ORIGIN) SELECT greatest(coalesce(max(ORIGIN_ID), 0) + 1, 61100), {0}, 1 FROM ORIGIN RETURNING ORIGIN_ID", Unique("Vendor")));
            Assert.True(oTender.ManageVendor(aiVendors.Append(iDecliner).Select(v => new TenderVendor { OPERATION_ID = (int)CEnumerator.Tender.Operation.COPY_VENDORS, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = v }).ToList()) == ReturnCode.Success, Said(oBaton));
            Assert.True(oBaton.Messages.Count == 0, Said(oBaton));

            // The tender's bill of quantities: two BOQ items (written as a BOQ holds them) put on the tender by ManageBOQ.
            int[] aiItems = new[] { 4m, 10m }.Select(q => Convert.ToInt32(Scalar("INSERT INTO BOQ_ITEM_DTL (BOQ_ITEM_ID, BOQ_ITEM_CODE, BOQ_ITEM_DESCRIPTION, QTY, ESTIMATED_RATE) SELECT greatest(coalesce(max(BOQ_ITEM_ID), 0) + 1, 61100), {0}, {0}, {1}::numeric, 25 FROM BOQ_ITEM_DTL RETURNING BOQ_ITEM_ID", Unique("Item"), q.ToString()))).ToArray();
            Assert.True(oTender.ManageBOQ(aiItems.Select(i => new TenderBOQ { OPERATION_ID = (int)CEnumerator.OperationLogic.OperationTypes.NEW_DELETE_RECORD, TENDER_ID = oDraft.tenderDetails.TENDER_ID, BOQ_ITEM_ID = i }).ToList()) == ReturnCode.Success, Said(oBaton));
            // PublishTender publishes the submitted tender (ready for publishing) to the two vendors; AcceptTender reads the status
            // it writes as TenderStatus.TenderPublished.
            Assert.True(oTender.SubmitTender(new Tender { tenderDetails = new TenderDetails { TENDER_ID = oDraft.tenderDetails.TENDER_ID } }) == ReturnCode.Success, Said(oBaton));
            Assert.True(oTender.PublishTender(new Tender { tenderDetails = new TenderDetails { TENDER_ID = oDraft.tenderDetails.TENDER_ID }, tenderMail = new TenderMail { SUBJECT = "Invitation", MESSAGE = "Please bid" }, tenderVendor = aiVendors.Select(v => new TenderVendor { OPERATION_ID = CEnumerator.WorkFlow.TENDER_PUBLISH, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = v }).ToList() }) == ReturnCode.OK, Said(oBaton));
            foreach (int iVendor in aiVendors)
            {
                Assert.True(oTender.AcceptTender(new Bid { bidHeader = new BidHeader { TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = iVendor } }) == ReturnCode.Success, Said(oBaton));
            }
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT count(*) FROM TENDER_VENDORS WHERE TENDER_ID = {0}::int AND VENDOR_STATUS = {1}::int AND INVITATION_ACCEPTED_ON IS NOT NULL", sTenderId, ((int)CEnumerator.TenderStatus.Accepted).ToString())));
            // Each acceptance is logged with its time of day (CTender.LogOperation), not its day alone.
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT count(*) FROM TENDER_OPERATION_LOG WHERE TENDER_ID = {0}::int AND LOG_DESCRIPTION LIKE '% has been accepted.' AND LOG_TIME <> date_trunc('day', LOG_TIME)", sTenderId)));

            // InviteTender (project right ADD_TENDER, the right to add tenders) invites the third vendor, not selected as
            // COPY_VENDORS put it on (VENDOR_STATUS 1, Invited); the invited vendor declines the published tender.
            Tender oInvite = new Tender { tenderDetails = new TenderDetails { TENDER_ID = oDraft.tenderDetails.TENDER_ID }, tenderMail = new TenderMail { SUBJECT = "Invitation", MESSAGE = "Please bid" }, tenderVendor = new List<TenderVendor> { new TenderVendor { OPERATION_ID = 17, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = iDecliner } } };
            Assert.NotEqual(ReturnCode.Success, oTender.InviteTender(oInvite));
            Assert.Contains("has no user to receive the invitation", Said(oBaton));
            oBaton.Messages.Clear();
            Query("UPDATE ORIGIN SET DEFAULT_USER_ID = {0}::int WHERE ORIGIN_ID = {1}::int RETURNING ORIGIN_ID", Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, EXT_MAIL_ID) VALUES ({0}, {0}, {1}) RETURNING USER_ID", Unique("V54").Replace(" ", ""), "decliner@example.com").ToString(), iDecliner.ToString());
            Assert.True(oTender.InviteTender(oInvite) == ReturnCode.Success, Said(oBaton));
            Assert.Equal((int)CEnumerator.Tender.VendorStatus.Invited, Convert.ToInt32(Scalar("SELECT VENDOR_STATUS FROM TENDER_VENDORS WHERE ORIGIN_ID = {0}::int", iDecliner.ToString())));
            // An accepted vendor is not invited again.
            Assert.NotEqual(ReturnCode.Success, oTender.InviteTender(new Tender { tenderDetails = oInvite.tenderDetails, tenderVendor = new List<TenderVendor> { new TenderVendor { TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = aiVendors[0] } } }));
            Assert.Contains("cannot be invited", Said(oBaton));
            oBaton.Messages.Clear();
            Assert.True(oTender.RejectTender(new Bid { bidHeader = new BidHeader { TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = iDecliner } }) == ReturnCode.Success, Said(oBaton));
            Assert.Equal((int)CEnumerator.Tender.VendorStatus.Rejected, Convert.ToInt32(Scalar("SELECT VENDOR_STATUS FROM TENDER_VENDORS WHERE ORIGIN_ID = {0}::int", iDecliner.ToString())));
            // The submission reminder, asked 10 days ahead: the two vendors that accepted are reminded (REMINDER_MAIL_STATUS 1), the decliner is not.
            Query("UPDATE TENDER_SETTINGS SET REMINDER_MAIL_REQUIRED = 1, REMINDER_MAIL_DAYS = 10 WHERE TENDER_ID = {0}::int RETURNING TENDER_ID", sTenderId);
            Assert.True(oTender.ProcessTenderReminderNotification() == ReturnCode.Success, Said(oBaton));
            Assert.Equal("1 1 0", Scalar("SELECT string_agg(coalesce(REMINDER_MAIL_STATUS, 0)::text, ' ' ORDER BY ORIGIN_ID) FROM TENDER_VENDORS WHERE TENDER_ID = {0}::int", sTenderId));
            // The vendor that declined cannot bid.
            Assert.NotEqual(ReturnCode.Success, oTender.CreateBid(new Bid { bidHeader = new BidHeader { TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = iDecliner, TENDER_INT_REV_NO = 0 } }));
            Assert.Contains("This vendor has not accepted the invitation to the tender.", Said(oBaton));
            oBaton.Messages.Clear();

            // Bidding takes the published tender (CreateBid reads it as TenderStatuses.ACTIVE, UpdateBid as Published).
            // Each vendor bids a rate for each item; the second leaves the second item at 0.
            decimal[][] aadRates = { new[] { 12.5m, 3m }, new[] { 11m, 0m } };
            for (int i = 0; i < aiVendors.Length; i++)
            {
                Bid oBid = new Bid { bidHeader = new BidHeader { TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = aiVendors[i], TENDER_INT_REV_NO = 0 }, bidDetails = aiItems.Select((iItem, j) => new BidDetails { OPERATION_ID = (int)CEnumerator.Tender.Operations.ADD, BOQ_ITEM_ID = iItem, RATE = aadRates[i][j], MAKE = "M" + j }).ToList() };
                Assert.True(oTender.CreateBid(oBid) == ReturnCode.Success, Said(oBaton));
            }
            Assert.Equal("50.00000000 30.00000000 44.00000000 0.00000000", Scalar("SELECT string_agg(D.AMOUNT::text, ' ' ORDER BY V.ORIGIN_ID, D.BOQ_ITEM_ID) FROM TENDER_BID_DTL D JOIN TENDER_BID_HDR B ON B.BID_ID = D.BID_ID JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID WHERE V.TENDER_ID = {0}::int", sTenderId));
            // A second bid of the same vendor on an open tender is refused.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oTender.CreateBid(new Bid { bidHeader = new BidHeader { TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = aiVendors[0] } }));
            Assert.Contains("already made a bid", Said(oBaton));
            oBaton.Messages.Clear();
            DataResponse oLive = oTender.GetLiveBidSessionDetail(Request(sToken, ("TENDER_ID", (long)oDraft.tenderDetails.TENDER_ID.Value)));
            Assert.True(oLive?.DataList != null, Said(oBaton));
            Assert.Equal(aiVendors, oLive.DataList["LIVE_BID_SESSTION_DETAIL"].Select(r => Convert.ToInt32(Field(r, "ORIGIN_ID"))).OrderBy(i => i));

            // Changing a bid takes the published tender too.
            int iBidId = Convert.ToInt32(Field(oLive.DataList["LIVE_BID_SESSTION_DETAIL"].First(r => Convert.ToInt32(Field(r, "ORIGIN_ID")) == aiVendors[0]), "BID_ID"));
            Query("UPDATE TENDER_BID_HDR SET LAST_EDITED_BY = NULL WHERE BID_ID = {0}::int RETURNING BID_ID", iBidId.ToString());
            // The change revises the rate of the second item (a REVISED line updates the bid's line of that item); the AMOUNT
            // given with it is kept, and the next changes, without one, give rate x quantity (40, in the comparison below).
            Assert.True(oTender.UpdateBid(new Bid { bidHeader = new BidHeader { BID_ID = iBidId, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = aiVendors[0] }, bidDetails = new List<BidDetails> { new BidDetails { OPERATION_ID = (int)CEnumerator.Tender.Operations.REVISED, BOQ_ITEM_ID = aiItems[1], RATE = 4m, AMOUNT = 41m } } }) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(41m, Convert.ToDecimal(Scalar("SELECT AMOUNT FROM TENDER_BID_DTL WHERE BID_ID = {0}::int AND BOQ_ITEM_ID = {1}::int", iBidId.ToString(), aiItems[1].ToString())));
            Assert.Equal(oBaton.iUserId, Convert.ToInt32(Scalar("SELECT LAST_EDITED_BY FROM TENDER_BID_HDR WHERE BID_ID = {0}::int", iBidId.ToString())));
            // A revised line's rate split-up: added (ADD_SPLIT_UP), then revised (REVISED_SPLIT_UP) after its rate type is
            // checked against RATE_TYPE_MASTER (TENDER #68); an unknown rate type is refused.
            Query("INSERT INTO RATE_TYPE_MASTER (RATE_TYPE_ID, RATE_TYPE_DESCRIPTION) VALUES (67401, 'Labour') RETURNING RATE_TYPE_ID");
            Func<int, int, int, Bid> fSplitUp = (iOperation, iRateType, iRate) => new Bid { bidHeader = new BidHeader { BID_ID = iBidId, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = aiVendors[0] }, bidDetails = new List<BidDetails> { new BidDetails { OPERATION_ID = (int)CEnumerator.Tender.Operations.REVISED, BOQ_ITEM_ID = aiItems[1], RATE = 4m, bidsplitupdetails = new List<BidSplitUpDetails> { new BidSplitUpDetails { OPERATION_ID = iOperation, RATE_TYPE_ID = iRateType, RATE = iRate } } } } };
            Assert.True(oTender.UpdateBid(fSplitUp((int)CEnumerator.Tender.Operations.ADD_SPLIT_UP, 67401, 3)) == ReturnCode.Success, Said(oBaton));
            Assert.True(oTender.UpdateBid(fSplitUp((int)CEnumerator.Tender.Operations.REVISED_SPLIT_UP, 67401, 2)) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(2m, Convert.ToDecimal(Scalar("SELECT RATE FROM TENDER_BID_DTL_RATE_SPLITUP WHERE BID_ID = {0}::int AND RATE_TYPE_ID = 67401", iBidId.ToString())));
            // A revised line that changes its split-up alone (no rate, tax, make or model of its own) revises the split-up.
            Bid oSplitUpOnly = fSplitUp((int)CEnumerator.Tender.Operations.REVISED_SPLIT_UP, 67401, 1);
            oSplitUpOnly.bidDetails[0].RATE = null;
            Assert.True(oTender.UpdateBid(oSplitUpOnly) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(1m, Convert.ToDecimal(Scalar("SELECT RATE FROM TENDER_BID_DTL_RATE_SPLITUP WHERE BID_ID = {0}::int AND RATE_TYPE_ID = 67401", iBidId.ToString())));
            Assert.NotEqual(ReturnCode.Success, oTender.UpdateBid(fSplitUp((int)CEnumerator.Tender.Operations.REVISED_SPLIT_UP, 67419, 2)));
            Assert.Contains("names a rate type that does not exist", Said(oBaton));
            oBaton.Messages.Clear();
            // A new line (ADD, which the validation reads as SCRATCHBID) of a BOQ item that does not exist is refused (TENDER #67).
            Assert.NotEqual(ReturnCode.Success, oTender.UpdateBid(new Bid { bidHeader = new BidHeader { BID_ID = iBidId, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = aiVendors[0] }, bidDetails = new List<BidDetails> { new BidDetails { OPERATION_ID = (int)CEnumerator.Tender.Operations.ADD, BOQ_ITEM_ID = -61100, RATE = 1m } } }));
            Assert.Contains("BOQ item that does not exist", Said(oBaton));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT count(*) FROM TENDER_BID_DTL WHERE BOQ_ITEM_ID = -61100")));
            oBaton.Messages.Clear();
            // Attachments put on a bid (Add, which the writer reads as Operation.I) of stored files are written to
            // TENDER_BID_ATTACHMENTS, then one is changed (Edit) and one removed (Delete); a file that is not stored is refused,
            // and one with no file is left out, so the change is not a full success.
            foreach (string sFile in new[] { "67880", "67881" })
            {
                Query("INSERT INTO FILE_INDEX (FILE_ID, ORIGINAL_F_NAME) VALUES ({0}::int, {0}) ON CONFLICT DO NOTHING RETURNING FILE_ID", sFile);
            }
            Func<int, int?, int?, string, Bid> fAttachment = (iOperation, iAttachment, iFile, sDescription) => new Bid { bidHeader = new BidHeader { BID_ID = iBidId, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = aiVendors[0] }, bidAttachments = new List<BidAttachments> { new BidAttachments { OPERATION_ID = iOperation, BID_ATTACHMENT_ID = iAttachment, FILE_ID = iFile, DESCRIPTION = sDescription } } };
            Assert.True(oTender.UpdateBid(fAttachment((int)CEnumerator.Operation.Add, null, 67880, "Method statement")) == ReturnCode.Success, Said(oBaton));
            Assert.True(oTender.UpdateBid(fAttachment((int)CEnumerator.Operation.Add, null, 67881, "Programme")) == ReturnCode.Success, Said(oBaton));
            int[] aiAttachments = Query("SELECT BID_ATTACHMENT_ID FROM TENDER_BID_ATTACHMENTS WHERE BID_ID = {0}::int ORDER BY BID_ATTACHMENT_ID", iBidId.ToString()).Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r[0])).ToArray();
            Assert.True(oTender.UpdateBid(fAttachment((int)CEnumerator.Operation.Edit, aiAttachments[0], null, "Method statement B")) == ReturnCode.Success, Said(oBaton));
            Assert.True(oTender.UpdateBid(fAttachment((int)CEnumerator.Operation.Delete, aiAttachments[1], null, null)) == ReturnCode.Success, Said(oBaton));
            Assert.Equal("67880 Method statement B", Scalar("SELECT string_agg(FILE_ID || ' ' || DESCRIPTION, ';' ORDER BY BID_ATTACHMENT_ID) FROM TENDER_BID_ATTACHMENTS WHERE BID_ID = {0}::int", iBidId.ToString()));
            Assert.NotEqual(ReturnCode.Success, oTender.UpdateBid(fAttachment((int)CEnumerator.Operation.Add, null, null, "No file")));
            Assert.NotEqual(ReturnCode.Success, oTender.UpdateBid(fAttachment((int)CEnumerator.Operation.Add, null, 67899, "Not stored")));
            Assert.Contains("file that is not stored", Said(oBaton));
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT count(*) FROM TENDER_BID_ATTACHMENTS WHERE BID_ID = {0}::int", iBidId.ToString())));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oTender.UpdateBid(new Bid { bidHeader = new BidHeader { BID_ID = -61100, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = aiVendors[0] } }));
            Assert.Contains("bid does not exist", Said(oBaton));
            oBaton.Messages.Clear();

            // The first vendor submits its bid; the second, with a rate of 0 on its second item, is refused for that item.
            Assert.True(oTender.SubmitBid(new Bid { bidHeader = new BidHeader { BID_ID = iBidId, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = aiVendors[0] } }) == ReturnCode.Success, Said(oBaton));
            Assert.Equal((int)CEnumerator.Tender.VendorStatus.Submitted, Convert.ToInt32(Scalar("SELECT VENDOR_STATUS FROM TENDER_VENDORS WHERE ORIGIN_ID = {0}::int AND SUBMITTED_ON IS NOT NULL", aiVendors[0].ToString())));
            // A vendor that has submitted its bid cannot decline the tender.
            Assert.NotEqual(ReturnCode.Success, oTender.RejectTender(new Bid { bidHeader = new BidHeader { TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = aiVendors[0] } }));
            Assert.Contains("already submitted a bid", Said(oBaton));
            int iSecondBidId = Convert.ToInt32(Field(oLive.DataList["LIVE_BID_SESSTION_DETAIL"].First(r => Convert.ToInt32(Field(r, "ORIGIN_ID")) == aiVendors[1]), "BID_ID"));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oTender.SubmitBid(new Bid { bidHeader = new BidHeader { BID_ID = iSecondBidId, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = aiVendors[1] } }));
            Assert.Contains("rate", Assert.Single(oBaton.Messages).Message);
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT count(SUBMITTED_ON) FROM TENDER_VENDORS WHERE ORIGIN_ID = {0}::int", aiVendors[1].ToString())));
            oBaton.Messages.Clear();

            // The second vendor, whose bid is pending, revises it on the current (published) tender: its lines are replaced by
            // the revised ones.
            Bid oRevised = new Bid { bidHeader = new BidHeader { BID_ID = iSecondBidId, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = aiVendors[1], TENDER_INT_REV_NO = 1 }, bidDetails = aiItems.Select((iItem, j) => new BidDetails { OPERATION_ID = (int)CEnumerator.Tender.Operations.ADD, BOQ_ITEM_ID = iItem, RATE = 10m - 8m * j, MAKE = "M" + j }).ToList() };
            Assert.NotEqual(ReturnCode.Success, oTender.ReviseBid(null));
            Assert.Contains("The bid request is missing its input", Said(oBaton));
            oBaton.Messages.Clear();
            Assert.True(oTender.ReviseBid(oRevised) == ReturnCode.Success, Said(oBaton));
            Assert.Equal("10 2 rev 1", Scalar("SELECT string_agg(D.RATE::int::text, ' ' ORDER BY D.BOQ_ITEM_ID) || ' rev ' || max(B.TENDER_INT_REV_NO) FROM TENDER_BID_DTL D JOIN TENDER_BID_HDR B ON B.BID_ID = D.BID_ID WHERE D.BID_ID = {0}::int", iSecondBidId.ToString()));

            // The bids are opened and compared: the bids of each vendor in the summary, the opening is written on the tender.
            DataResponse oSummary = oTender.GetTenderComparisonDetails(Request(sToken, ("TENDER_ID", (long)oDraft.tenderDetails.TENDER_ID.Value), ("COMPARISON_PROPERTIES", Newtonsoft.Json.Linq.JArray.FromObject(new[] { 1, 2, 3 }))));
            Assert.True(oSummary?.DataList != null && oSummary.DataList.ContainsKey("BID_SUMMARY"), Said(oBaton));
            Assert.Equal(aiItems, oSummary.DataList["TENDER_BOQ"].Select(r => Convert.ToInt32(Field(r, "BOQ_ITEM_ID"))));
            Assert.Equal(new[] { aiVendors[0] + ":M0:12.5:50", aiVendors[0] + ":M1:4:40", aiVendors[1] + ":M0:10:40", aiVendors[1] + ":M1:2:20" }, oSummary.DataList["BID_DETAILS"].Select(r => Field(r, "ORIGIN_ID") + ":" + Field(r, "MAKE") + ":" + Convert.ToDecimal(Field(r, "VENDOR_RATE")).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + ":" + Convert.ToDecimal(Field(r, "VENDOR_AMOUNT")).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)));
            Assert.Equal(new[] { aiVendors[0] + ":1", aiVendors[1] + ":1", iDecliner + ":0" }, oSummary.DataList["BID_SUMMARY"].Select(r => Field(r, "ORIGIN_ID") + ":" + Field(r, "BID_COUNT")));
            Assert.Equal(oBaton.iUserId, Convert.ToInt32(Scalar("SELECT BID_OPENED_BY FROM TENDER_DTL WHERE TENDER_ID = {0}::int", sTenderId)));
            // Section 2 with the lowest vendor (MV, TENDER #1@CTender.GetTenderComparisonDetails): the lowest rate of each item among the vendors
            // compared, all of them or only the origins asked for.
            string sMinRates(params long[] alOrigins) => string.Join(" ", oTender.GetTenderComparisonDetails(Request(sToken, ("TENDER_ID", (long)oDraft.tenderDetails.TENDER_ID.Value), ("COMPARISON_PROPERTIES", 2L), ("ORIGIN_ID", Newtonsoft.Json.Linq.JArray.FromObject(alOrigins)), ("FIELD_LIST", "TV.ORIGIN_ID,TBD.BOQ_ITEM_ID,MV.MIN_VENDOR_RATE"))).DataList["BID_DETAILS"].Select(r => Convert.ToDecimal(Field(r, "MIN_VENDOR_RATE")).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)));
            Assert.Equal("10 2 10 2", sMinRates());
            Assert.Equal("12.5 4", sMinRates(aiVendors[0]));

            // Once the bids are opened (and the opening date is over: set here, as UpdateTenderProperties refuses an
            // opening date before the submission date and that before now), the vendor that submitted its bid, one
            // proceeded with, is recommended for the award under the Edit right of the tender object type; the one whose bid
            // is still pending is refused. The tender and the vendor are RECOMMENDED (GetTenderDetails). RemoveRecommendation
            // (the tender module's Edit right) takes the recommendation off: the vendor is up for re-solicitation and the tender
            // for a re-bid, which PublishTender publishes again.
            Query("UPDATE TENDER_DTL SET BID_OPENING_DATE = now() - interval '1 day' WHERE TENDER_ID = {0}::int RETURNING TENDER_ID", sTenderId);
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.Tender, "ADMIN", (int)CEnumerator.Masters.Security.Edit);
            Func<int, TenderRecommendation> fRecommend = iVendor => new TenderRecommendation { recommendationDetail = new RecommendationDetail { OPERATION_ID = 22, TENDER_ID = oDraft.tenderDetails.TENDER_ID, ORIGIN_ID = iVendor } };
            Assert.NotEqual(ReturnCode.Success, oTender.ManageRecommendation(fRecommend(aiVendors[1])));
            Assert.Contains("Only a vendor proceeded with", Said(oBaton));
            oBaton.Messages.Clear();
            Assert.True(oTender.ManageRecommendation(fRecommend(aiVendors[0])) == ReturnCode.Success, Said(oBaton));
            Func<DataResponse> fRecommended = () => oTender.GetTenderDetails(Request(sToken, ("TENDER_ID", (long)oDraft.tenderDetails.TENDER_ID.Value), ("TENDER_PROPERTIES", new List<int> { (int)CEnumerator.Tender.DataType.TenderDetails, (int)CEnumerator.Tender.DataType.VendorDetails })));
            DataResponse oRecommended = fRecommended();
            Assert.Equal((int)CEnumerator.Tender.TenderStatus.RECOMMENDED, Convert.ToInt32(Field(Assert.Single(oRecommended.DataList["TENDER_DETAILS"]), "TENDER_STATUS")));
            Assert.Equal((int)CEnumerator.Tender.TenderVendorStatus.TENDER_RECOMMENDED, Convert.ToInt32(Field(oRecommended.DataList["VENDOR_DETAILS"].First(r => Convert.ToInt32(Field(r, "ORIGIN_ID")) == aiVendors[0]), "VENDOR_STATUS")));
            Assert.NotEqual(ReturnCode.Success, oTender.ManageRecommendation(fRecommend(aiVendors[0])));
            Assert.Contains("already exists", Said(oBaton));
            oBaton.Messages.Clear();
            QualityTests.Grant(oBaton, CEnumerator.Modules.TND, (int)CEnumerator.Tender.Security.Edit);
            // GetRecommendationDetails reads the recommendation back with a new file attached to it (operation 25); a request
            // without its properties is refused.
            Assert.True(oTender.ManageRecommendation(new TenderRecommendation { recommendationAttachment = new RecommendationAttachment { OPERATION_ID = 25, TENDER_ID = oDraft.tenderDetails.TENDER_ID, OBJECT_TYPE = (int)CEnumerator.Document.ObjectTypes.DOCUMENTS, OBJECT_ID = 0, FILE_NAME = "award.txt", FILE_URL = DocumentTests.TempFile(new CDocument(ref oBaton), "award"), DESCRIPTION = "Award" } }) == ReturnCode.Success, Said(oBaton));
            DataResponse oAward = oTender.GetRecommendationDetails(Request(sToken, ("TENDER_ID", (long)oDraft.tenderDetails.TENDER_ID.Value), ("INT_REV_NO", 0L)));
            Assert.True(oAward?.DataList != null, Said(oBaton));
            Assert.Equal(aiVendors[0], Convert.ToInt32(Field(Assert.Single(oAward.DataList["RECOMMENDATION_VENDORS"]), "ORIGIN_ID")));
            Assert.Equal("award.txt:Award", string.Join(",", oAward.DataList["RECOMMENDATION_ATTACHMENTS"].Select(r => Field(r, "FILE_NAME") + ":" + Field(r, "DESCRIPTION"))));
            Assert.Null(oTender.GetRecommendationDetails(null));
            Assert.Contains("Give the tender whose recommendation is asked for.", Said(oBaton));
            oBaton.Messages.Clear();
            object oRecommendation = Scalar("SELECT RECOMMENDATION_ID FROM TENDER_RECOMMENDATION WHERE TENDER_ID = {0}::int", sTenderId);
            Assert.True(oTender.RemoveRecommendation(new TenderRecommendation { recommendationDetail = new RecommendationDetail { OPERATION_ID = 24, TENDER_ID = oDraft.tenderDetails.TENDER_ID, RECOMMENDATION_ID = Convert.ToInt32(oRecommendation) } }) == ReturnCode.Success, Said(oBaton));
            oRecommended = fRecommended();
            Assert.Equal((int)CEnumerator.Tender.TenderStatus.Re_bid, Convert.ToInt32(Field(Assert.Single(oRecommended.DataList["TENDER_DETAILS"]), "TENDER_STATUS")));
            Assert.Equal((int)CEnumerator.Tender.VendorStatus.ReSolicitation, Convert.ToInt32(Field(oRecommended.DataList["VENDOR_DETAILS"].First(r => Convert.ToInt32(Field(r, "ORIGIN_ID")) == aiVendors[0]), "VENDOR_STATUS")));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT count(*) FROM TENDER_RECOMMENDATION WHERE TENDER_ID = {0}::int", sTenderId)));
            // The removal is audited on its tender (TENDER_OPERATION_LOG through CUtility.LogOperation).
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT count(*) FROM TENDER_OPERATION_LOG WHERE TENDER_ID = {0}::int AND OPERATION_TYPE = {1}::int", sTenderId, ((int)CEnumerator.OperationType.RemoveRecommendation).ToString())));

            // A reverse auction is drafted and submitted in one step (in the currency written above as the master would be); one
            // of category 2 asks the project right RevTenderSubmit (the right to edit tenders): refused without it, it leaves no
            // tender behind; with it, it is submitted.
            Tender oAuction = new Tender { PROCESS_ID = 1, tenderDetails = new TenderDetails { ORDER_ID = iOrderId, CATEGORY = (int)CEnumerator.Tender.Category.OPEN, TENDER_REF_NO = Unique("R54"), TENDER_DESCRIPTION = "Auction", CURRENCY_ID = 61100, BID_SUBMISSION_DATE = DateTime.Today.AddDays(10) } };
            Assert.True(oTender.CreateReverseBid(oAuction) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(((int)CEnumerator.Tender.TenderStatus.SUBMITTED).ToString(), Scalar("SELECT TENDER_STATUS::text FROM TENDER_DTL WHERE TENDER_ID = {0}::int", oAuction.tenderDetails.TENDER_ID.ToString()));
            // Closing this auction by hand runs the same closing as AutoCloseBid and tells its bidders (none yet).
            oBaton.Messages.Clear();
            Assert.True(oTender.CloseReverseBid(new Tender { tenderDetails = new TenderDetails { TENDER_ID = oAuction.tenderDetails.TENDER_ID } }) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(((int)CEnumerator.Tender.TenderStatus.CLOSED).ToString(), Scalar("SELECT TENDER_STATUS::text FROM TENDER_DTL WHERE TENDER_ID = {0}::int", oAuction.tenderDetails.TENDER_ID.ToString()));
            Tender oRevAuction = new Tender { PROCESS_ID = 1, tenderDetails = new TenderDetails { ORDER_ID = iOrderId, CATEGORY = 2, TENDER_REF_NO = Unique("R54"), TENDER_DESCRIPTION = "Reverse", CURRENCY_ID = 61100, SESSION_TIME = "30", MIN_BID_DECREMENT = 1, MAX_BID_DECREMENT = 5, BID_SUBMISSION_DATE = DateTime.Today.AddDays(10), BID_START_DATE = DateTime.Today.AddDays(2), BID_END_DATE = DateTime.Today.AddDays(3) }, tenderSettings = new TenderSettings(),
                tenderBOQ = new List<TenderBOQ> { new TenderBOQ { OPERATION_ID = (int)CEnumerator.OperationLogic.OperationTypes.NEW_DELETE_RECORD, BOQ_ITEM_ID = aiItems[0] } }, tenderVendor = new List<TenderVendor> { new TenderVendor { OPERATION_ID = (int)CEnumerator.Tender.Operation.COPY_VENDORS, ORIGIN_ID = aiVendors[0] } } };
            Assert.NotEqual(ReturnCode.Success, oTender.CreateReverseBid(oRevAuction));
            Assert.Contains("right to edit tenders", Said(oBaton));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT count(*) FROM TENDER_DTL WHERE TENDER_REF_NO = {0}", oRevAuction.tenderDetails.TENDER_REF_NO)));
            GrantOnNode(oBaton, Convert.ToInt32(Scalar("SELECT GENO_KEY FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iOrderId.ToString())), "ADMIN", (int)CEnumerator.Project.Security.TenderRFTCreator, (int)CEnumerator.Project.Security.RevTenderSubmit, (int)CEnumerator.Project.Security.PUBLISHTENDER);
            oBaton.Messages.Clear();
            oRevAuction.tenderDetails.TENDER_ID = null;
            Assert.True(oTender.CreateReverseBid(oRevAuction) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(((int)CEnumerator.Tender.TenderStatus.SUBMITTED).ToString(), Scalar("SELECT TENDER_STATUS::text FROM TENDER_DTL WHERE TENDER_REF_NO = {0}", oRevAuction.tenderDetails.TENDER_REF_NO));
            // The auction (its BOQ line and vendor given with it; its bidding session two days ahead) is published to the vendor,
            // which accepts it; CreateBid makes its bid (category 2, the single-squid auction CreateBid takes); a line put on it
            // outside the bidding session is refused (TENDER 113@CTender.ValidateManageBidDetails).
            int? iRevId = oRevAuction.tenderDetails.TENDER_ID;
            Assert.True(oTender.PublishTender(new Tender { tenderDetails = new TenderDetails { TENDER_ID = iRevId }, tenderMail = new TenderMail { SUBJECT = "Auction", MESSAGE = "Please bid" }, tenderVendor = new List<TenderVendor> { new TenderVendor { OPERATION_ID = CEnumerator.WorkFlow.TENDER_PUBLISH, TENDER_ID = iRevId, ORIGIN_ID = aiVendors[0] } } }) == ReturnCode.OK, Said(oBaton));
            Assert.True(oTender.AcceptTender(new Bid { bidHeader = new BidHeader { TENDER_ID = iRevId, ORIGIN_ID = aiVendors[0] } }) == ReturnCode.Success, Said(oBaton));
            Bid oRevBid = new Bid { bidHeader = new BidHeader { TENDER_ID = iRevId, ORIGIN_ID = aiVendors[0], TENDER_INT_REV_NO = 0 } };
            Assert.True(oTender.CreateBid(oRevBid) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT count(*) FROM TENDER_BID_HDR WHERE BID_ID = {0}::int", oRevBid.bidHeader.BID_ID.ToString())));
            Assert.NotEqual(ReturnCode.Success, oTender.UpdateBid(new Bid { bidHeader = new BidHeader { BID_ID = oRevBid.bidHeader.BID_ID, TENDER_ID = iRevId, ORIGIN_ID = aiVendors[0] }, bidDetails = new List<BidDetails> { new BidDetails { OPERATION_ID = (int)CEnumerator.Tender.Operations.ADD, BOQ_ITEM_ID = aiItems[0], RATE = 1m, AMOUNT = 4m } } }));
            Assert.Contains("not in its bidding session", Said(oBaton));
            // The auction runs (its first session of 30 minutes began an hour ago: a start in the past, which DraftTender and
            // ValidatePublishTender refuse (TENDER #120), is written here): the vendor enters the bid room, sees its bid and
            // leaves; the auction records its third session and closes by itself in it, and a bid on it is then refused.
            string sRevId = iRevId.ToString();
            Query("UPDATE TENDER_DTL SET BID_START_DATE = now() - interval '61 minutes', BID_END_DATE = now() + interval '1 hour' WHERE TENDER_ID = {0}::int RETURNING TENDER_ID", sRevId);
            // Its first bid is bounded by the starting amount (the BOQ's estimate, 4 x 25 = 100) less the decrements (5 and 1):
            // 100 is refused, 97 taken; the next is bounded by the winning 97 (92 to 96), so 96.5 is refused.
            Bid Line(decimal dAmount) => new Bid { bidHeader = new BidHeader { BID_ID = oRevBid.bidHeader.BID_ID, TENDER_ID = iRevId, ORIGIN_ID = aiVendors[0] }, bidDetails = new List<BidDetails> { new BidDetails { OPERATION_ID = (int)CEnumerator.Tender.Operations.ADD, BOQ_ITEM_ID = aiItems[0], RATE = dAmount / 4, AMOUNT = dAmount } } };
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oTender.UpdateBid(Line(100m)));
            Assert.Contains("above the highest amount the next bid", Said(oBaton));
            oBaton.Messages.Clear();
            Assert.True(oTender.UpdateBid(Line(97m)) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(97m, Convert.ToDecimal(Scalar("SELECT sum(AMOUNT) FROM TENDER_BID_DTL WHERE BID_ID = {0}::int", oRevBid.bidHeader.BID_ID.ToString())));
            Assert.NotEqual(ReturnCode.Success, oTender.UpdateBid(Line(96.5m)));
            Assert.Contains("above the highest amount the next bid", Said(oBaton));
            // A second bid of 94 is taken in the session and is the winning amount (not 97 + 94): the next is bounded by 89 to 93.
            oBaton.Messages.Clear();
            Assert.True(oTender.UpdateBid(Line(94m)) == ReturnCode.Success && oBaton.Messages.Count == 0, Said(oBaton));
            Assert.NotEqual(ReturnCode.Success, oTender.UpdateBid(Line(93.5m)));
            Assert.Contains("above the highest amount the next bid", Said(oBaton));
            DataResponse oRoom = oTender.EnterBidRoom(Request(sToken, ("TENDER_ID", (long)iRevId.Value), ("ORIGIN_ID", (long)aiVendors[0]), ("TENDER_PROPERTIES", Newtonsoft.Json.Linq.JArray.FromObject(new[] { (int)CEnumerator.Tender.BidProperties.BID_HEADER_DATA, (int)CEnumerator.Tender.BidProperties.BID_DATA }))));
            Assert.True(oRoom?.DataList != null && oRoom.DataList.ContainsKey("BID_HEADER_DETAILS"), Said(oBaton));
            Assert.Equal(aiVendors[0], Convert.ToInt32(Field(Assert.Single(oRoom.DataList["BID_HEADER_DETAILS"]), "ORIGIN_ID")));
            Assert.Equal(oBaton.iUserId, Convert.ToInt32(Scalar("SELECT USER_ID FROM TENDER_BID_PARTICIPANTS WHERE TENDER_ID = {0}::int", sRevId)));
            oTender.ExitBidRoom(Request(sToken, ("TENDER_ID", (long)iRevId.Value)));
            Assert.True(oBaton.Messages.ProcessStatus == 1, Said(oBaton));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT count(*) FROM TENDER_BID_PARTICIPANTS WHERE TENDER_ID = {0}::int", sRevId)));
            Assert.True(oTender.UpdateSessionStatus(new Tender { tenderDetails = new TenderDetails { TENDER_ID = iRevId } }) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(3, Convert.ToInt32(Scalar("SELECT SESSION_ID FROM TENDER_DTL WHERE TENDER_ID = {0}::int", sRevId)));
            Assert.True(oTender.AutoCloseBid(true, iRevId.Value) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(((int)CEnumerator.Tender.TenderStatus.CLOSED) + " 3", Scalar("SELECT TENDER_STATUS || ' ' || SESSION_ID FROM TENDER_DTL WHERE TENDER_ID = {0}::int", sRevId));

            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oTender.CreateBid(new Bid { bidHeader = new BidHeader { TENDER_ID = iRevId, ORIGIN_ID = aiVendors[0] } }));
            Assert.Contains("no longer open for bids", Said(oBaton));
            oBaton.Messages.Clear();
            // Closing it by hand is refused: the status 13 that AutoCloseBid writes is the TenderStatus.CLOSED CloseReverseBid reads.
            Assert.NotEqual(ReturnCode.Success, oTender.CloseReverseBid(new Tender { tenderDetails = new TenderDetails { TENDER_ID = iRevId } }));
            Assert.Contains("already closed", Said(oBaton));
            oBaton.Messages.Clear();

            // A bid on an unknown tender is refused.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oTender.CreateBid(new Bid { bidHeader = new BidHeader { TENDER_ID = -61100, ORIGIN_ID = aiVendors[0] } }));
            Assert.Contains("does not exist", Said(oBaton));
        }

        /// <summary>
        /// The purchase orders placed on a tender (commitments that name it, written here as CreateCommitment would write
        /// them) are listed by GetPOList; a comparison asked for without its tender is refused.
        /// </summary>
        [Fact]
        public void PurchaseOrdersOfATenderAreListedAndAComparisonWithoutTenderIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId) = TenderProject(34100);
            CTender oTender = new CTender(ref oBaton);
            Tender oDraft = new Tender { PROCESS_ID = 1, tenderDetails = new TenderDetails { ORDER_ID = iOrderId, CATEGORY = (int)CEnumerator.Category.RFT, TENDER_REF_NO = Unique("T55"), TENDER_DESCRIPTION = "Cabling" } };
            Assert.True(oTender.DraftTender(oDraft) == ReturnCode.Success, Said(oBaton));
            foreach (int iCommitment in new[] { 34100, 34101 })
            {
                Query("INSERT INTO COST_COMMITMENT (COMMITMENT_ID, ORDER_ID, TENDER_ID, PO_NO) VALUES ({0}::int, {1}::int, {2}::int, {3}) ON CONFLICT DO NOTHING RETURNING COMMITMENT_ID", iCommitment.ToString(), iOrderId.ToString(), oDraft.tenderDetails.TENDER_ID.ToString(), "PO-" + iCommitment);
            }

            DataResponse oPOs = oTender.GetPOList(Request(sToken, ("TENDER_ID", (long)oDraft.tenderDetails.TENDER_ID.Value)));
            Assert.True(oPOs?.DataList != null, Said(oBaton));
            Assert.Equal(new[] { "PO-34100", "PO-34101" }, oPOs.DataList["PO_LIST"].Select(r => Field(r, "PO_NO").ToString()).OrderBy(s => s));

            // A bid evaluator of the tender (added by ManageTenderBidEvaluators) is refused a wrong OTP.
            string sEvaluator = Unique("EVAL").Replace(" ", "");
            object oEvaluatorId = Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, EXT_MAIL_ID) VALUES ({0}, {0}, {1}) RETURNING USER_ID", sEvaluator, sEvaluator + "@example.com");
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.PROJECT, "ADMIN", (int)CEnumerator.Masters.Security.Edit);
            void AddEvaluator(object oUser) => Assert.True(oTender.ManageTenderBidEvaluators(new List<TenderBidEvaluators> { new TenderBidEvaluators {
                OPERATION_ID = (int)CEnumerator.Tender.TenderBidEvaluatorsOperations.INSERT, TENDER_ID = oDraft.tenderDetails.TENDER_ID, USER_ID = Convert.ToInt32(oUser) } }) == ReturnCode.Success, Said(oBaton));
            AddEvaluator(oEvaluatorId);
            Wrench_DataContract.Utilities.WrenchOTP oOTP = new Wrench_DataContract.Utilities.WrenchOTP { OBJECT_ID = oDraft.tenderDetails.TENDER_ID.Value, OBJECT_TYPE = (int)Wrench_Shared.CDBEnumManager.EnumObjectType.Tender };
            Wrench_DataContract.Mail.OTPVerification oWrong = new Wrench_DataContract.Mail.OTPVerification { OBJECT_ID = oOTP.OBJECT_ID, OBJECT_TYPE = oOTP.OBJECT_TYPE, USER_ID = Convert.ToInt32(oEvaluatorId), OTP = "not-the-otp" };
            Assert.NotEqual(ReturnCode.Success, oTender.ValidateBidEvaluatorsOTP(oWrong));
            Assert.NotEmpty(oBaton.Messages);
            // Codes for an unknown tender are refused with their message.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oTender.GenerateBidEvaluatorsOTP(new Wrench_DataContract.Utilities.WrenchOTP { OBJECT_ID = -34100, OBJECT_TYPE = oOTP.OBJECT_TYPE }));
            Assert.Contains("The tender was not found.", Said(oBaton));
            // GenerateBidEvaluatorsOTP gives each evaluator a code (as mailed to it); each validates its own, only one that has
            // not validated yet is taken, and once all have, the tender is verified and no new codes are made.
            object oSecondId = Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, EXT_MAIL_ID) VALUES ({0}, {0}, {1}) RETURNING USER_ID", sEvaluator + "B", sEvaluator + "B@example.com");
            AddEvaluator(oSecondId);
            oBaton.Messages.Clear();
            Assert.True(oTender.GenerateBidEvaluatorsOTP(oOTP) == ReturnCode.Success, Said(oBaton));
            string OTPOf(object oUser) => Scalar("SELECT OTP FROM WRENCH_OTP WHERE AUTHENTICATION_ID = {0} AND OBJECT_TYPE = 90 AND OBJECT_ID = {1}::int", oUser.ToString(), oDraft.tenderDetails.TENDER_ID.ToString()).ToString();
            Wrench_DataContract.Mail.OTPVerification oRight = new Wrench_DataContract.Mail.OTPVerification { OBJECT_ID = oOTP.OBJECT_ID, OBJECT_TYPE = oOTP.OBJECT_TYPE, USER_ID = Convert.ToInt32(oEvaluatorId), OTP = OTPOf(oEvaluatorId) };
            Assert.True(oTender.ValidateBidEvaluatorsOTP(oRight) == ReturnCode.Success, Said(oBaton));
            Assert.NotEqual(ReturnCode.Success, oTender.ValidateBidEvaluatorsOTP(oRight));
            Assert.Contains("already validated", Said(oBaton));
            Assert.Equal("0", Scalar("SELECT coalesce(max(BID_EVAL_OTP_VERIFIED), 0)::text FROM TENDER_DTL WHERE TENDER_ID = {0}::int", oDraft.tenderDetails.TENDER_ID.ToString()));
            oBaton.Messages.Clear();
            Assert.True(oTender.ValidateBidEvaluatorsOTP(new Wrench_DataContract.Mail.OTPVerification { OBJECT_ID = oOTP.OBJECT_ID, OBJECT_TYPE = oOTP.OBJECT_TYPE, USER_ID = Convert.ToInt32(oSecondId), OTP = OTPOf(oSecondId) }) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT count(*) FROM TENDER_BID_EVALUATORS WHERE TENDER_ID = {0}::int AND BID_EVAL_OTP_VALIDATED_ON IS NOT NULL", oDraft.tenderDetails.TENDER_ID.ToString())));
            Assert.NotEqual(ReturnCode.Success, oTender.GenerateBidEvaluatorsOTP(oOTP));
            Assert.Contains("have all validated", Said(oBaton));

            oBaton.Messages.Clear();
            DataResponse oNone = oTender.GetTenderComparisonDetails(Request(sToken));
            Assert.True(oNone?.DataList == null || oNone.DataList.Count == 0);
            Assert.Contains("Give the tender", Said(oBaton));

            // The recommendation's attachments and its removal run their checks: an unknown attachment or recommendation has no
            // tender and is refused.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oTender.ManageRecommendation(new TenderRecommendation { recommendationAttachment = new RecommendationAttachment { OPERATION_ID = 27, RECOMMENDATION_ATTACHMENT_ID = -34100 } }));
            Assert.Contains("not given or not known", Said(oBaton));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oTender.RemoveRecommendation(new TenderRecommendation { recommendationDetail = new RecommendationDetail { OPERATION_ID = 24, TENDER_ID = oDraft.tenderDetails.TENDER_ID, RECOMMENDATION_ID = -34100 } }));
            Assert.Contains("not given or not known", Said(oBaton));

            string sTenderId = oDraft.tenderDetails.TENDER_ID.Value.ToString();
            // With the tender module's Edit right (the project right TENDERER), a new file and a project document (object type
            // 49, the attachments whose description UpdateRecommendationAttachment changes) are attached to the recommendation,
            // a stored file that is not there is refused; the document's description is changed and the file taken off.
            QualityTests.Grant(oBaton, CEnumerator.Modules.TND, (int)CEnumerator.Tender.Security.Edit);
            Func<int, int, TenderRecommendation> fAttach = (iType, iObject) => new TenderRecommendation { recommendationAttachment = new RecommendationAttachment { OPERATION_ID = 25, TENDER_ID = oDraft.tenderDetails.TENDER_ID, OBJECT_TYPE = iType, OBJECT_ID = iObject, DESCRIPTION = "attachment " + iObject } };
            int iFileType = (int)CEnumerator.Document.ObjectTypes.DOCUMENTS;
            Assert.NotEqual(ReturnCode.Success, oTender.ManageRecommendation(fAttach(iFileType, 34102)));
            Assert.Contains("The file to attach is not stored.", Said(oBaton));
            oBaton.Messages.Clear();
            Query("INSERT INTO DOC_INFO (IDOC_ID, INT_REV_NO) VALUES (34101, 2) ON CONFLICT DO NOTHING RETURNING IDOC_ID");
            TenderRecommendation oNewFile = fAttach(iFileType, 0);
            oNewFile.recommendationAttachment.FILE_NAME = "award.txt";
            oNewFile.recommendationAttachment.FILE_URL = DocumentTests.TempFile(new CDocument(ref oBaton), "award");
            Assert.True(oTender.ManageRecommendation(oNewFile) == ReturnCode.Success, Said(oBaton));
            Assert.True(oTender.ManageRecommendation(fAttach(49, 34101)) == ReturnCode.Success, Said(oBaton));
            Func<string> fAttached = () => string.Join(",", Query("SELECT coalesce(F.ORIGINAL_F_NAME, A.OBJECT_ID || ':' || A.OBJECT_REV_NO) || ':' || A.DESCRIPTION FROM TENDER_RECOMMENDATION_ATTACHMENTS A LEFT JOIN FILE_INDEX F ON F.FILE_ID = A.OBJECT_ID AND A.OBJECT_REV_NO IS NULL WHERE A.TENDER_ID = {0}::int ORDER BY A.RECOMMENDATION_ATTACHMENT_ID", sTenderId).Rows.Cast<System.Data.DataRow>().Select(r => r[0]));
            Assert.Equal("award.txt:attachment 0,34101:2:attachment 34101", fAttached());
            int[] aiAttachments = Query("SELECT RECOMMENDATION_ATTACHMENT_ID FROM TENDER_RECOMMENDATION_ATTACHMENTS WHERE TENDER_ID = {0}::int ORDER BY RECOMMENDATION_ATTACHMENT_ID", sTenderId).Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r[0])).ToArray();
            Assert.True(oTender.ManageRecommendation(new TenderRecommendation { recommendationAttachment = new RecommendationAttachment { OPERATION_ID = 26, RECOMMENDATION_ATTACHMENT_ID = aiAttachments[1], DESCRIPTION = "signed award" } }) == ReturnCode.Success, Said(oBaton));
            Assert.True(oTender.ManageRecommendation(new TenderRecommendation { recommendationAttachment = new RecommendationAttachment { OPERATION_ID = 27, RECOMMENDATION_ATTACHMENT_ID = aiAttachments[0] } }) == ReturnCode.Success, Said(oBaton));
            Assert.Equal("34101:2:signed award", fAttached());
        }

        /// <summary>
        /// A new tender of category 4 (TenderCategory.Procurring) is validated against the project's tenders by its own
        /// category: a reference number another tender of the project has is refused.
        /// </summary>
        [Fact]
        public void ANewTenderWithAReferenceNumberOfTheProjectIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId) = TenderProject(34200);
            CTender oTender = new CTender(ref oBaton);
            TenderDetails oDetails = new TenderDetails { ORDER_ID = iOrderId, CATEGORY = (int)CEnumerator.Tender.Category.OPEN, TENDER_REF_NO = Unique("T64"), TENDER_DESCRIPTION = "Drainage" };
            Assert.True(oTender.DraftTender(new Tender { PROCESS_ID = 1, tenderDetails = oDetails }) == ReturnCode.Success, Said(oBaton));
            Assert.NotEqual(ReturnCode.NoErrorFound, oTender.ValidateTenderProperties(new Tender { tenderDetails = new TenderDetails { ORDER_ID = iOrderId, CATEGORY = oDetails.CATEGORY, TENDER_REF_NO = oDetails.TENDER_REF_NO, TENDER_DESCRIPTION = "Drainage" } }));
            Assert.Contains("already used by another tender of the project", Said(oBaton));
        }
    
}
}
