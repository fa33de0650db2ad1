using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Projects;
using Wrench_DataContract.RequestForInformation;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Requests for information: CRequestForInformation behind the licence check, on a session from TestSession.Open.</summary>
    public class RfiTests
    {
        /// <summary>An RFI of the project, of the given type, opening with its first conversation.</summary>
        private static RFI NewRfi(int iOrderId, int iTypeId, string sSubject)
        {
            return new RFI
            {
                rfiDetails = new RfiDetails { ORDER_ID = iOrderId, RFI_TYPE_ID = iTypeId, RFI_CATEGORY = 55, RFI_SUBJECT = sSubject, RFI_REF_NO = Unique("RFI") },
                rfiConversations = new RFIConversation { conversationDetails = new ConversationDetails { OPERATION_ID = (int)CEnumerator.Utilities.Operations.Insert, CONVERSATION_TEXT = "Which grade of concrete for " + sSubject + "?" } }
            };
        }

        /// <summary>An operation on RFI <paramref name="iRfiId"/> that adds a conversation with the given text.</summary>
        private static RFI Said(int iRfiId, string sText)
        {
            return new RFI
            {
                rfiDetails = new RfiDetails { RFI_ID = iRfiId },
                rfiConversations = new RFIConversation { conversationDetails = new ConversationDetails { OPERATION_ID = (int)CEnumerator.Utilities.Operations.Insert, CONVERSATION_TEXT = sText } }
            };
        }

        /// <summary>The status of an RFI as GetRFIDetails reads it back.</summary>
        private static int Status(CRequestForInformation oRfi, string sToken, int iRfiId)
        {
            DataResponse oDetails = new DataResponse();
            Assert.Equal(ReturnCode.Success, oRfi.GetRFIDetails(Request(sToken, ("RFI_ID", (long)iRfiId), ("RFI_PROPERTIES", new List<int> { 0 })), ref oDetails));
            return Convert.ToInt32(Field(Assert.Single(oDetails.DataList["RFI_DETAILS"]), "RFI_STATUS"));
        }

        /// <summary>A project of login <paramref name="iLoginId"/> whose RFI rights (RFILevel1 to 6) ADMIN holds on its node, and an RFI type of it.</summary>
        private static (CBaton, string, int, int) RfiProject(int iLoginId)
        {
            (CBaton oBaton, string sToken, int iOrderId) = TenderTests.TenderProject(iLoginId);
            // Raising and handling RFIs needs the project's RFI rights (RFILevel1 to 6): ADMIN is given them on the project's node.
            int iNode = Convert.ToInt32(Scalar("SELECT GENO_KEY FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iOrderId.ToString()));
            GrantOnNode(oBaton, iNode, "ADMIN", Enumerable.Range((int)CEnumerator.Project.Security.RFILevel1, 6).ToArray());
            // Editing, answering and clarifying an RFI ask for the Edit right on RFI objects (master level).
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.RequestForInformation, "ADMIN", (int)CEnumerator.Masters.Security.Edit);
            int iTypeId = iLoginId;
            Query("INSERT INTO RFI_TYPE_MASTER (RFI_TYPE_ID, RFI_TYPE, DESCRIPTION, RFI_CATEGORY) VALUES ({0}::int, 1, {1}, 55) RETURNING RFI_TYPE_ID", iTypeId.ToString(), Unique("Type"));
            return (oBaton, sToken, iOrderId, iTypeId);
        }

        /// <summary>
        /// Two RFIs raised on a project are read back through GetRFIDetails; the second is sent, clarified, answered,
        /// forwarded, replied to and removed (a second removal refused), the first edited, closed and reopened, each read back through GetRFIDetails and
        /// GetRFIConversations, and listed by GetRFIList without the removed one; closing a closed RFI and an RFI without its subject are refused.
        /// </summary>
        [Fact]
        public void TwoRfisGoThroughTheirLifecycleAndAreReadBackAndAnRfiWithoutSubjectIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId, int iTypeId) = RfiProject(52000);
            CRequestForInformation oRfi = new CRequestForInformation(ref oBaton);
            RFI oFirst = NewRfi(iOrderId, iTypeId, "Foundations");
            RFI oSecond = NewRfi(iOrderId, iTypeId, "Roof");
            int iAdmin = Convert.ToInt32(Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN'"));
            oSecond.rfiRecipients = new List<RfiRecipient> { new RfiRecipient { OPERATION_ID = 0, USER_ID = iAdmin, RECIPIENT_TYPE = (int)CEnumerator.RequestForInformation.RecipientType.To } };
            Assert.True(oRfi.CreateRFI(oFirst) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.True(oRfi.CreateRFI(oSecond) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.NotEqual(oFirst.rfiDetails.RFI_ID, oSecond.rfiDetails.RFI_ID);
            foreach (RFI oRaised in new[] { oFirst, oSecond })
            {
                DataResponse oDetails = new DataResponse();
                Assert.True(oRfi.GetRFIDetails(Request(sToken, ("RFI_ID", (long)oRaised.rfiDetails.RFI_ID.Value), ("RFI_PROPERTIES", new List<int> { 0, 4 })), ref oDetails) == ReturnCode.Success, TenderTests.Said(oBaton));
                Assert.Equal(oRaised.rfiDetails.RFI_SUBJECT, Field(Assert.Single(oDetails.DataList["RFI_DETAILS"]), "RFI_SUBJECT").ToString());
                Assert.Equal(oRaised.rfiConversations.conversationDetails.CONVERSATION_TEXT, Field(Assert.Single(oDetails.DataList["RFI_CONVERSATIONS"]), "CONVERSATION_TEXT").ToString());
            }

            // The second is sent to its recipient (open), clarified, answered, forwarded and the forward replied to.
            int iSecond = oSecond.rfiDetails.RFI_ID.Value;
            Assert.True(oRfi.SendRFI(new RFI { rfiDetails = new RfiDetails { RFI_ID = iSecond } }) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal((int)CEnumerator.RequestForInformation.Status.Open, Status(oRfi, sToken, iSecond));
            // Sending stamps the opening conversation as sent (an update of it, logged), and adds none.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM RFI_CONVERSATIONS WHERE RFI_ID = {0}::int", iSecond.ToString())));
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM RFI_OPERATION_LOG L JOIN RFI_CONVERSATIONS C ON C.RFI_CONVERSATION_ID = L.OBJECT_ID WHERE L.RFI_ID = {0}::int AND C.RFI_ID = {0}::int AND L.LOG_DESCRIPTION LIKE 'RFI_ID = %'", iSecond.ToString())));
            // Clarifications, answers and forwards frame no mail (SendMail has no case for them): they end with a warning.
            Assert.True((int)oRfi.AddRFIClarification(Said(iSecond, "Which cement?")) > 0, TenderTests.Said(oBaton));
            // The answer is saved as a draft, then changed (OPERATION_ID 1 on the stored response) and sent.
            Assert.True((int)oRfi.UpdateRFIResponse(Said(iSecond, "C30")) > 0, TenderTests.Said(oBaton));
            DataResponse oConversations = new DataResponse();
            Func<string, int> Conversation = sText =>
            {
                oConversations = new DataResponse();
                Assert.True(oRfi.GetRFIConversations(Request(sToken, ("RFI_ID", (long)iSecond)), ref oConversations) == ReturnCode.Success, TenderTests.Said(oBaton));
                return Convert.ToInt32(Field(Assert.Single(oConversations.DataList["RFI_CONVERSATIONS"], r => Field(r, "CONVERSATION_TEXT").ToString() == sText), "RFI_CONVERSATION_ID"));
            };
            RFI oAnswer = Said(iSecond, "C30 with CEM II");
            oAnswer.rfiConversations.conversationDetails.OPERATION_ID = (int)CEnumerator.Utilities.Operations.Update;
            oAnswer.rfiConversations.conversationDetails.RFI_CONVERSATION_ID = Conversation("C30");
            oAnswer.rfiConversations.conversationDetails.SEND = 1;
            Assert.True((int)oRfi.UpdateRFIResponse(oAnswer) > 0, TenderTests.Said(oBaton));
            Assert.Equal(oAnswer.rfiConversations.conversationDetails.RFI_CONVERSATION_ID, Conversation("C30 with CEM II"));
            Assert.Equal((int)CEnumerator.RequestForInformation.RFIStatus.Responded, Status(oRfi, sToken, iSecond));
            // The forward goes to its recipient, who replies to it; a reply to a conversation one did not receive is refused.
            RFI oForward = Said(iSecond, "Please confirm the cover");
            oForward.rfiConversations.conversationRecipients = new List<ConversationRecipient> { new ConversationRecipient { OPERATION_ID = 0, USER_ID = iAdmin, RECIPIENT_TYPE = 1 } };
            Assert.True((int)oRfi.ForwardRFI(oForward) > 0, TenderTests.Said(oBaton));
            RFI oReply = Said(iSecond, "Cover 50 mm");
            int iForward = Conversation("Please confirm the cover");
            // A change of the forward (no note) that adds a new recipient outside the project is refused for both reasons.
            string sOutsider = Unique("RFI-OUT").Replace(" ", "");
            int iOutsider = Convert.ToInt32(Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, LANGUAGE) VALUES ({0}, {0}, 'en-US') RETURNING USER_ID", sOutsider));
            RFI oChange = Said(iSecond, "Please confirm the cover, 40 mm");
            oChange.rfiConversations.conversationDetails.OPERATION_ID = 1;
            oChange.rfiConversations.conversationDetails.RFI_CONVERSATION_ID = iForward;
            oChange.rfiConversations.conversationRecipients = new List<ConversationRecipient> { new ConversationRecipient { OPERATION_ID = 0, USER_ID = iOutsider, RECIPIENT_TYPE = 1 } };
            oBaton.Messages.Clear();
            Assert.True((int)oRfi.ForwardRFI(oChange) <= 0);
            Assert.Equal(new[] { "The conversation is missing: a conversation to send needs its text, and only an existing note can be changed.", "A recipient is not a member of the RFI's project." }, oBaton.Messages.Select(m => m.Message).ToArray());
            oReply.rfiConversations.conversationDetails.PARENT_RFI_CONVERSATION_ID = iForward;
            Assert.True((int)oRfi.ReplyForwardedRFI(oReply) > 0, TenderTests.Said(oBaton));
            Conversation("Cover 50 mm");
            Assert.Equal(iForward, Convert.ToInt32(Field(oConversations.DataList["RFI_CONVERSATIONS"].Single(r => Field(r, "CONVERSATION_TEXT").ToString() == "Cover 50 mm"), "PARENT_RFI_CONVERSATION_ID")));
            oBaton.Messages.Clear();
            oReply = Said(iSecond, "Cover 40 mm");
            oReply.rfiConversations.conversationDetails.PARENT_RFI_CONVERSATION_ID = Conversation("Which cement?");
            Assert.True((int)oRfi.ReplyForwardedRFI(oReply) <= 0);
            Assert.Equal("You are not a recipient of the conversation you reply to.", Assert.Single(oBaton.Messages).Message);
            List<string> oTexts = oConversations.DataList["RFI_CONVERSATIONS"].Select(r => Field(r, "CONVERSATION_TEXT").ToString()).ToList();
            Assert.Subset(new HashSet<string>(oTexts), new HashSet<string> { "Which cement?", "C30 with CEM II", "Please confirm the cover", "Cover 50 mm" });
            // Removing it removes the RFI with its conversations (RemoveRFI deletes its rows of the satellite tables, its conversations and
            // its RFI_HDR row): GetRFIDetails no longer reads it, and a second removal is refused.
            Assert.True(oRfi.RemoveRFI(new RFI { rfiDetails = new RfiDetails { RFI_ID = iSecond } }) == ReturnCode.Success, TenderTests.Said(oBaton));
            DataResponse oGone = new DataResponse();
            Assert.NotEqual(ReturnCode.Success, oRfi.GetRFIDetails(Request(sToken, ("RFI_ID", (long)iSecond), ("RFI_PROPERTIES", new List<int> { 0 })), ref oGone));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM RFI_CONVERSATIONS WHERE RFI_ID = {0}::int", iSecond.ToString())));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oRfi.RemoveRFI(new RFI { rfiDetails = new RfiDetails { RFI_ID = iSecond } }));
            Assert.Equal("The RFI does not exist.", Assert.Single(oBaton.Messages).Message);

            // An RFI without recipients is not sent, nor one without its coordinator submitted.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oRfi.SendRFI(new RFI { rfiDetails = new RfiDetails { RFI_ID = oFirst.rfiDetails.RFI_ID } }));
            Assert.Contains(oBaton.Messages, m => m.Message == "Name the recipients of the RFI before sending it.");
            oBaton.Messages.Clear();
            Assert.True((int)oRfi.AddRFIClarification(Said(oFirst.rfiDetails.RFI_ID.Value, "Which sand?")) <= 0);
            Assert.Equal("A clarification can be added only to a pending, open or answered RFI.", Assert.Single(oBaton.Messages).Message);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oRfi.SubmitRFI(new RFI { rfiDetails = new RfiDetails { RFI_ID = oFirst.rfiDetails.RFI_ID } }));
            Assert.Contains(oBaton.Messages, m => m.Message == "Choose the RFI's coordinator before submitting it.");

            // The first is edited, closed with a note and reopened; a closed RFI is not closed again.
            int iFirst = oFirst.rfiDetails.RFI_ID.Value;
            // Its type changes to another of its category, so the objects it is raised on are checked: the one it adds counts.
            int iSite = iTypeId + 2;
            Query("INSERT INTO RFI_TYPE_MASTER (RFI_TYPE_ID, RFI_TYPE, DESCRIPTION, RFI_CATEGORY) VALUES ({0}::int, 3, {1}, 55) RETURNING RFI_TYPE_ID", iSite.ToString(), Unique("Site"));
            RFI oEdit = new RFI { rfiDetails = new RfiDetails { RFI_ID = iFirst, ORDER_ID = iOrderId, RFI_TYPE_ID = iSite, RFI_SUBJECT = "Deep foundations", PRIORITY = 2 } };
            oEdit.rfiObjects = new List<RfiObject> { new RfiObject { OPERATION_ID = 0, OBJECT_ID = iOrderId, OBJECT_TYPE = 55 } };
            Assert.True(oRfi.EditRFI(oEdit) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM RFI_OBJECTS WHERE RFI_ID = {0}::int AND OBJECT_ID = {1}::int AND OBJECT_TYPE = 55", iFirst.ToString(), iOrderId.ToString())));
            // An edit that removes its only object is refused.
            oBaton.Messages.Clear();
            oEdit = new RFI { rfiDetails = new RfiDetails { RFI_ID = iFirst, ORDER_ID = iOrderId, RFI_TYPE_ID = iTypeId }, rfiObjects = new List<RfiObject> { new RfiObject { OPERATION_ID = 2, OBJECT_ID = iOrderId, OBJECT_TYPE = 55 } } };
            Assert.NotEqual(ReturnCode.Success, oRfi.EditRFI(oEdit));
            Assert.Equal("Link the RFI to at least one object of its category.", Assert.Single(oBaton.Messages).Message);
            Assert.True(oRfi.CloseRFI(Said(iFirst, "Answered on site")) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal((int)CEnumerator.RequestForInformation.RFIStatuses.Closed, Status(oRfi, sToken, iFirst));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oRfi.CloseRFI(Said(iFirst, "Again")));
            Assert.Equal("The RFI is already closed.", Assert.Single(oBaton.Messages).Message);
            Assert.True(oRfi.ReOpenRFI(Said(iFirst, "The soil report changed")) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal((int)CEnumerator.RequestForInformation.RFIStatuses.Reopened, Status(oRfi, sToken, iFirst));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oRfi.ReOpenRFI(Said(iFirst, "Again")));
            Assert.Equal("Only a closed RFI can be reopened.", Assert.Single(oBaton.Messages).Message);
            DataResponse oFirstDetails = new DataResponse();
            Assert.True(oRfi.GetRFIDetails(Request(sToken, ("RFI_ID", (long)iFirst), ("RFI_PROPERTIES", new List<int> { 0 })), ref oFirstDetails) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal("Deep foundations", Field(Assert.Single(oFirstDetails.DataList["RFI_DETAILS"]), "RFI_SUBJECT").ToString());
            oConversations = new DataResponse();
            Assert.True(oRfi.GetRFIConversations(Request(sToken, ("RFI_ID", (long)iFirst)), ref oConversations) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Contains(oConversations.DataList["RFI_CONVERSATIONS"], r => Field(r, "CONVERSATION_TEXT").ToString() == "Answered on site");

            // ManageProjectRFITypes asks the project object type's Edit right (its RFI right): with it the project names its RFI types
            // (an unknown project refused), and an RFI of another type is refused and one of them raised.
            int iDesign = iTypeId + 1;
            Query("INSERT INTO RFI_TYPE_MASTER (RFI_TYPE_ID, RFI_TYPE, DESCRIPTION, RFI_CATEGORY) VALUES ({0}::int, 2, {1}, 55) RETURNING RFI_TYPE_ID", iDesign.ToString(), Unique("Design"));
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.PROJECT, "ADMIN", (int)CEnumerator.Masters.Security.EDIT);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, new CProjects(ref oBaton).ManageProjectRFITypes(new ProjectRFITypes { RFITypeDetails = new RFITypeDetails { OPERATION_ID = (int)CEnumerator.RFITypeOperationEnum.Add, ORDER_ID = -1, RFI_TYPE_ID = iDesign } }));
            Assert.Equal("The project does not exist.", Assert.Single(oBaton.Messages).Message);
            ProjectRFITypes oTypes = new ProjectRFITypes { RFITypeDetails = new RFITypeDetails { OPERATION_ID = (int)CEnumerator.RFITypeOperationEnum.Add, ORDER_ID = iOrderId, RFI_TYPE_ID = iDesign, AGEING_DAYS_LOW = 2 } };
            oBaton.Messages.Clear();
            Assert.True(new CProjects(ref oBaton).ManageProjectRFITypes(oTypes) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal("2", Scalar("SELECT AGEING_DAYS_LOW || '' FROM ORDER_RFI_TYPES WHERE ORDER_ID = {0}::int AND RFI_TYPE_ID = {1}::int", iOrderId.ToString(), iDesign.ToString()));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oRfi.CreateRFI(NewRfi(iOrderId, iTypeId, "Windows")));
            Assert.Contains(oBaton.Messages, m => m.Message == "Choose an RFI type configured for the project.");
            RFI oWindows = NewRfi(iOrderId, iDesign, "Windows");
            Assert.True(oRfi.CreateRFI(oWindows) == ReturnCode.Success, TenderTests.Said(oBaton));
            // Named by EditRFI (the coordinator must see the project, its View right on the project's node), it is submitted (pending).
            GrantOnNode(oBaton, Convert.ToInt32(Scalar("SELECT GENO_KEY FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iOrderId.ToString())), "ADMIN", (int)CEnumerator.Project.Security.View);
            Assert.True(oRfi.EditRFI(new RFI { rfiDetails = new RfiDetails { RFI_ID = oWindows.rfiDetails.RFI_ID, ORDER_ID = iOrderId, RFI_TYPE_ID = iDesign, RFI_COORDINATOR = iAdmin } }) == ReturnCode.Success, TenderTests.Said(oBaton));
            ReturnCode eSubmitted = oRfi.SubmitRFI(new RFI { rfiDetails = new RfiDetails { RFI_ID = oWindows.rfiDetails.RFI_ID } });
            Assert.True(eSubmitted == ReturnCode.Success, eSubmitted + ": " + TenderTests.Said(oBaton));
            Assert.Equal((int)CEnumerator.RFIStatus.PENDING, Status(oRfi, sToken, oWindows.rfiDetails.RFI_ID.Value));
            // GetRFIList (the project's View right, ViewRFI) lists the two of ADMIN's RFIs left, the removed one gone, with their counts.
            DataResponse oList = new DataResponse();
            Assert.True(oRfi.GetRFIList(Request(sToken, ("ORDER_ID", (long)iOrderId), ("SHOW_ONLY_MY_RFIS", 1L), ("RFI_CREATED_BY_ME", 1L)), ref oList) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal(new[] { iFirst, oWindows.rfiDetails.RFI_ID.Value }, oList.DataList["RFI_LIST"].Select(r => Convert.ToInt32(Field(r, "RFI_ID"))).ToArray());
            Assert.Equal(2L, Convert.ToInt64(Field(Assert.Single(oList.DataList["RFI_TOTAL_COUNT"]), "TOTAL_COUNT")));
            Assert.Equal(new[] { 1L, 1L }, oList.DataList["RFI_STATUS_COUNT"].Select(r => Convert.ToInt64(Field(r, "STATUS_COUNT"))).ToArray());

            oBaton.Messages.Clear();
            RFI oNoSubject = NewRfi(iOrderId, iTypeId, "");
            Assert.NotEqual(ReturnCode.Success, oRfi.CreateRFI(oNoSubject));
            Assert.Null(oNoSubject.rfiDetails.RFI_ID);
            Assert.Contains(oBaton.Messages, m => m.Message == "Give the subject of the RFI.");
            oBaton.Messages.Clear();
            DataResponse oNone = new DataResponse();
            Assert.NotEqual(ReturnCode.Success, oRfi.GetRFIDetails(Request(sToken, ("RFI_ID", 0L)), ref oNone));
            Assert.Equal("Give the RFI to read.", Assert.Single(oBaton.Messages).Message);
        }

        /// <summary>
        /// An edit that changes an RFI's type without restating its project checks the type on the RFI's stored project and is saved;
        /// a raise of an unknown type whose category is not given is refused with the messages of its checks.
        /// </summary>
        [Fact]
        public void AnEditChecksTheTypeOnTheStoredProjectAndAnUnknownTypeWithoutCategoryIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId, int iTypeId) = RfiProject(73300);
            CRequestForInformation oRfi = new CRequestForInformation(ref oBaton);
            RFI oRaised = NewRfi(iOrderId, iTypeId, "Piles");
            Assert.True(oRfi.CreateRFI(oRaised) == ReturnCode.Success, TenderTests.Said(oBaton));
            int iGeneral = iTypeId + 1;
            Query("INSERT INTO RFI_TYPE_MASTER (RFI_TYPE_ID, RFI_TYPE, DESCRIPTION, RFI_CATEGORY) VALUES ({0}::int, 2, {1}, {2}::int) RETURNING RFI_TYPE_ID", iGeneral.ToString(), Unique("General"), ((int)CEnumerator.RequestForInformation.Category.GENERAL).ToString());
            Assert.True(oRfi.EditRFI(new RFI { rfiDetails = new RfiDetails { RFI_ID = oRaised.rfiDetails.RFI_ID, RFI_TYPE_ID = iGeneral } }) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal(iGeneral.ToString(), Scalar("SELECT RFI_TYPE_ID || '' FROM RFI_HDR WHERE RFI_ID = {0}::int", oRaised.rfiDetails.RFI_ID.ToString()));
            RFI oUnknown = NewRfi(iOrderId, -1, "Anchors");
            oUnknown.rfiDetails.RFI_CATEGORY = null;
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oRfi.CreateRFI(oUnknown));
            Assert.Equal(new[] { "Choose an RFI type configured for the project.", "Give the contract reference of the RFI." }, oBaton.Messages.Select(m => m.Message).ToArray());
        }

        /// <summary>
        /// A user of the origin of an RFI's creator reads the RFI, unless it is confidential (CanUserDoThisOperation reads
        /// the creator's origin and IS_CONFIDENTIAL from RFI #1).
        /// </summary>
        [Fact]
        public void AnRfiIsReadByAUserOfItsCreatorsOriginUnlessConfidential()
        {
            (CBaton oBaton, string sToken, int iOrderId, int iTypeId) = RfiProject(73100);
            RFI oRaised = NewRfi(iOrderId, iTypeId, "Drains");
            Assert.True(new CRequestForInformation(ref oBaton).CreateRFI(oRaised) == ReturnCode.Success, TenderTests.Said(oBaton));
            string sReader = Unique("ORIGIN.");
            Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME, LANGUAGE, ORIGIN_ID) VALUES (73101, 'RFI.CREATOR', 'RFI.CREATOR', 'en-US', 73100), (73102, {0}, {0}, 'en-US', 73100) RETURNING USER_ID", sReader);
            Query("INSERT INTO LOGIN_DETAILS (LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, WORKSTATION_NAME, SERVER_ID) VALUES (73102, {0}, '127.0.0.1', 'tests', 1) RETURNING LOGIN_ID", sReader);
            Query("UPDATE RFI_HDR SET CREATED_BY = 73101 WHERE RFI_ID = {0}::int RETURNING RFI_ID", oRaised.rfiDetails.RFI_ID.ToString());
            GrantOnNode(oBaton, Convert.ToInt32(Scalar("SELECT GENO_KEY FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iOrderId.ToString())), sReader, Enumerable.Range((int)CEnumerator.Project.Security.RFILevel1, 6).ToArray());
            string sReaderToken = new CAccessControl(ref oBaton).GenerateToken("1", "73102", sReader, "127.0.0.1", "");
            CBaton oReader = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oReader).ManageLogin(sReaderToken, ref bIdle));
            DataResponse oDetails = new DataResponse();
            // One who is neither a resource of the project nor tied to the RFI (REQUEST_FOR_INFORMATION_MODULE #14, CSecurity.CheckRequestForInformationObjectSecurity) is refused;
            // a recipient of it reads it.
            Assert.NotEqual(ReturnCode.Success, new CRequestForInformation(ref oReader).GetRFIDetails(Request(sReaderToken, ("RFI_ID", (long)oRaised.rfiDetails.RFI_ID.Value), ("RFI_PROPERTIES", new List<int> { 0 })), ref oDetails));
            Assert.Contains(oReader.Messages, m => m.Message == "You are not a resource of the project.");
            Query("INSERT INTO RFI_RECIPIENTS (RFI_ID, USER_ID, RECIPIENT_TYPE) VALUES ({0}::int, 73102, 1) RETURNING RFI_ID", oRaised.rfiDetails.RFI_ID.ToString());
            oDetails = new DataResponse();
            Assert.True(new CRequestForInformation(ref oReader).GetRFIDetails(Request(sReaderToken, ("RFI_ID", (long)oRaised.rfiDetails.RFI_ID.Value), ("RFI_PROPERTIES", new List<int> { 0 })), ref oDetails) == ReturnCode.Success, TenderTests.Said(oReader));
            Assert.Equal("Drains", Field(Assert.Single(oDetails.DataList["RFI_DETAILS"]), "RFI_SUBJECT").ToString());
            Query("UPDATE RFI_HDR SET IS_CONFIDENTIAL = 1 WHERE RFI_ID = {0}::int RETURNING RFI_ID", oRaised.rfiDetails.RFI_ID.ToString());
            oDetails = new DataResponse();
            Assert.NotEqual(ReturnCode.Success, new CRequestForInformation(ref oReader).GetRFIDetails(Request(sReaderToken, ("RFI_ID", (long)oRaised.rfiDetails.RFI_ID.Value), ("RFI_PROPERTIES", new List<int> { 0 })), ref oDetails));
        }

        /// <summary>
        /// An RFI raised on a tender keeps the tender's revision with the link (RFI_OBJECTS.OBJECT_REV_NO, read back by GetRFIDetails),
        /// and a recipient that EditRFI takes off its opening conversation is gone from it.
        /// </summary>
        [Fact]
        public void AnRfiKeepsItsTendersRevisionAndARecipientTakenOffItsConversationIsGone()
        {
            (CBaton oBaton, string sToken, int iOrderId, int iTypeId) = RfiProject(73400);
            CRequestForInformation oRfi = new CRequestForInformation(ref oBaton);
            Wrench_DataContract.Tender.Tender oTender = new Wrench_DataContract.Tender.Tender { PROCESS_ID = 1, tenderDetails = new Wrench_DataContract.Tender.TenderDetails { ORDER_ID = iOrderId, CATEGORY = (int)CEnumerator.Category.RFT, TENDER_REF_NO = Unique("T56"), TENDER_DESCRIPTION = "Piling" }, tenderSettings = new Wrench_DataContract.Tender.TenderSettings() };
            Assert.True(new CTender(ref oBaton).DraftTender(oTender) == ReturnCode.Success, TenderTests.Said(oBaton));
            // Linking a tender asks the tender module's Edit right (CSecurity.CheckTenderObjectSecurity).
            QualityTests.Grant(oBaton, CEnumerator.Modules.TND, (int)CEnumerator.Tender.Security.Edit);
            int iImpact = iTypeId + 1;
            Query("INSERT INTO RFI_TYPE_MASTER (RFI_TYPE_ID, RFI_TYPE, DESCRIPTION, RFI_CATEGORY) VALUES ({0}::int, 2, {1}, {2}::int) RETURNING RFI_TYPE_ID", iImpact.ToString(), Unique("Impact"), ((int)CEnumerator.RequestForInformation.Category.IMPACT).ToString());
            int iAdmin = Convert.ToInt32(Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN'"));
            RFI oRaised = NewRfi(iOrderId, iImpact, "Piles");
            oRaised.rfiObjects = new List<RfiObject> { new RfiObject { OPERATION_ID = 0, OBJECT_ID = oTender.tenderDetails.TENDER_ID, OBJECT_TYPE = (int)CEnumerator.Objects.TENDER } };
            oRaised.rfiConversations.conversationRecipients = new List<ConversationRecipient> { new ConversationRecipient { OPERATION_ID = 0, USER_ID = iAdmin, RECIPIENT_TYPE = 1 } };
            Assert.True(oRfi.CreateRFI(oRaised) == ReturnCode.Success, TenderTests.Said(oBaton));
            DataResponse oDetails = new DataResponse();
            Assert.True(oRfi.GetRFIDetails(Request(sToken, ("RFI_ID", (long)oRaised.rfiDetails.RFI_ID.Value), ("RFI_PROPERTIES", new List<int> { 1, 4 })), ref oDetails) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal("0", Field(Assert.Single(oDetails.DataList["RFI_OBJECTS"]), "OBJECT_REV_NO").ToString());
            int iConversation = Convert.ToInt32(Field(Assert.Single(oDetails.DataList["RFI_CONVERSATIONS"]), "RFI_CONVERSATION_ID"));
            RFI oEdit = new RFI { rfiDetails = new RfiDetails { RFI_ID = oRaised.rfiDetails.RFI_ID, ORDER_ID = iOrderId, RFI_TYPE_ID = iImpact } };
            oEdit.rfiConversations = new RFIConversation { conversationDetails = new ConversationDetails { OPERATION_ID = (int)CEnumerator.Utilities.Operations.Update, RFI_CONVERSATION_ID = iConversation } };
            oEdit.rfiConversations.conversationRecipients = new List<ConversationRecipient> { new ConversationRecipient { OPERATION_ID = 2, USER_ID = iAdmin, RECIPIENT_TYPE = 1 } };
            Assert.True(oRfi.EditRFI(oEdit) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM RFI_CONVERSATION_RECIPIENTS WHERE RFI_CONVERSATION_ID = {0}::int", iConversation.ToString())));
        }
    }
}
