using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.RequestForInformation;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Job 43, requests for information: CRequestForInformation behind the licence check, on a session from TestSession.Open.</summary>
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

        /// <summary>A project of login <paramref name="iLoginId"/> whose RFI rights (RFILevel1 to 6) ADMIN holds on its node, and an RFI type of it.</summary>
        private static (CBaton, string, int, int) RfiProject(int iLoginId)
        {
            (CBaton oBaton, string sToken, int iOrderId) = TenderTests.TenderProject(iLoginId);
            // Raising and handling RFIs needs the project's RFI rights (RFILevel1 to 6): ADMIN is given them on the project's node.
            int iNode = Convert.ToInt32(Scalar("SELECT GENO_KEY FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iOrderId.ToString()));
            CSecurity oSecurity = new CSecurity(ref oBaton);
            System.Data.DataSet oGrant = null;
            Assert.Equal(ReturnCode.Success, oSecurity.GetSchemaManageSecurity(CEnumerator.SecurityLevel.Genealogy, ref oGrant));
            oGrant.Tables["INPUT_MAIN"].Rows.Add(1, iNode, 0, 0, DBNull.Value);
            oGrant.Tables["INPUT_USERS"].Rows.Add(1, "ADMIN");
            for (int iRight = (int)CEnumerator.Project.Security.RFILevel1; iRight <= (int)CEnumerator.Project.Security.RFILevel6; iRight++)
            {
                oGrant.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, iRight, 1);
            }
            Assert.True(oSecurity.ManageSecurity(CEnumerator.SecurityLevel.Genealogy, ref oGrant) == ReturnCode.Success, TenderTests.Said(oBaton));
            int iTypeId = iLoginId;
            Query("INSERT INTO RFI_TYPE_MASTER (RFI_TYPE_ID, RFI_TYPE, DESCRIPTION, RFI_CATEGORY) VALUES ({0}::int, 1, {1}, 55) RETURNING RFI_TYPE_ID", iTypeId.ToString(), Unique("Type"));
            return (oBaton, sToken, iOrderId, iTypeId);
        }

        /// <summary>
        /// Job 43: two RFIs raised on a project are read back through GetRFIDetails; the second is sent (open), the first closed with a
        /// note that GetRFIConversations reads back; closing it again and an RFI without its subject are refused.
        /// </summary>
        [Fact]
        public void TwoRfisOfAProjectAreSentOrClosedAndReadBackAndAnRfiWithoutSubjectIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId, int iTypeId) = RfiProject(52000);
            CRequestForInformation oRfi = new CRequestForInformation(ref oBaton);
            RFI oFirst = NewRfi(iOrderId, iTypeId, "Foundations");
            RFI oSecond = NewRfi(iOrderId, iTypeId, "Roof");
            int iAdmin = Convert.ToInt32(Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN'"));
            oSecond.rfiRecipients = new List<RfiRecipient> { new RfiRecipient { OPERATION_ID = 0, USER_ID = iAdmin, RECIPIENT_TYPE = (int)CEnumerator.RequestForInformation.RecipientType.NoneWillReceive } };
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

            // The second is sent to its recipient (open), the first closed with a note; both read back.
            Assert.True(oRfi.SendRFI(new RFI { rfiDetails = new RfiDetails { RFI_ID = oSecond.rfiDetails.RFI_ID } }) == ReturnCode.Success, TenderTests.Said(oBaton));
            RFI oClose = new RFI { rfiDetails = new RfiDetails { RFI_ID = oFirst.rfiDetails.RFI_ID }, rfiConversations = new RFIConversation { conversationDetails = new ConversationDetails { OPERATION_ID = (int)CEnumerator.Utilities.Operations.Insert, CONVERSATION_TEXT = "Answered on site" } } };
            Assert.True(oRfi.CloseRFI(oClose) == ReturnCode.Success, TenderTests.Said(oBaton));
            foreach ((RFI oRaised, int iStatus) in new[] { (oFirst, (int)CEnumerator.RequestForInformation.RFIStatuses.Closed), (oSecond, (int)CEnumerator.RequestForInformation.Status.Open) })
            {
                DataResponse oDetails = new DataResponse();
                Assert.True(oRfi.GetRFIDetails(Request(sToken, ("RFI_ID", (long)oRaised.rfiDetails.RFI_ID.Value), ("RFI_PROPERTIES", new List<int> { 0 })), ref oDetails) == ReturnCode.Success, TenderTests.Said(oBaton));
                Assert.Equal(iStatus, Convert.ToInt32(Field(Assert.Single(oDetails.DataList["RFI_DETAILS"]), "RFI_STATUS")));
            }
            DataResponse oConversations = new DataResponse();
            Assert.True(oRfi.GetRFIConversations(Request(sToken, ("RFI_ID", (long)oFirst.rfiDetails.RFI_ID.Value)), ref oConversations) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Contains(oConversations.DataList["RFI_CONVERSATIONS"], r => Field(r, "CONVERSATION_TEXT").ToString() == "Answered on site");

            // A closed RFI is not closed again.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oRfi.CloseRFI(oClose));
            Assert.NotEmpty(oBaton.Messages);

            oBaton.Messages.Clear();
            RFI oNoSubject = NewRfi(iOrderId, iTypeId, "");
            Assert.NotEqual(ReturnCode.Success, oRfi.CreateRFI(oNoSubject));
            Assert.Null(oNoSubject.rfiDetails.RFI_ID);
            Assert.NotEmpty(oBaton.Messages);
        }

    }
}
