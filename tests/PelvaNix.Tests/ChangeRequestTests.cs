using System.Data;
using Wrench_DataContract.ChangeManagement;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Change requests, CChangeManagement on a session (no gateway entry). CreateCR runs its checks (reference number
    /// against CR_MST, category, the ChangeProposal create right, CONFIG_CR, the custom properties of the change request's
    /// genealogy node) and writes CR_MST; an unknown category and request are refused.
    /// </summary>
    public class ChangeRequestTests
    {
        /// <summary>A part made and approved through ManagePart on a level of PartTests' set-up (its create and approve rights given to ADMIN), on the baton's session: its id, its level in iNode.</summary>
        private static int ApprovedPart(CBaton oBaton, string sPart, out int iNode)
        {
            (int iLevel, int iType, int iUnit) = PartTests.Prepare(oBaton.msToken);
            TestSession.GrantOnNode(oBaton, iNode = iLevel, "ADMIN", (int)CEnumerator.Part.Security.CREATE, (int)CEnumerator.Part.Security.Approve);
            PartTests.Manage(oBaton.msToken, new Wrench_DataContract.Part.PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.CREATE, PART_NO = TestSession.Unique("P"), PART_DESC = sPart, GENO_KEY = iLevel, PART_TYPE_ID = iType, UOM_ID = iUnit, APPROVAL_MODE = 0 }, out Wrench_DataContract.Part.PartResponse oCreated);
            int iPart = System.Linq.Enumerable.Single(oCreated.OutputCreatePart).PART_ID;
            Assert.Empty(PartTests.Manage(oBaton.msToken, new Wrench_DataContract.Part.PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.APPROVE, PART_ID = iPart }, out _));
            return iPart;
        }

        /// <summary>
        /// CreateCR on a part of its own made and approved through ManagePart (its level iNode, its id iPart) of a project made by
        /// ProjectWithCategory (category iCategory), with one request; the change management object that made it.
        /// </summary>
        private static CChangeManagement CreatedOnAPart(CBaton oBaton, int iCategory, int iOrderId, string sPart, string sChange, string sReason, out int iNode, out int iPart)
        {
            iPart = ApprovedPart(oBaton, sPart, out iNode);
            CChangeManagement oChange = new CChangeManagement(ref oBaton);
            DataSet oInput = oChange.GetSchemaCreateCR();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, TestSession.Unique("CR"), 0, iCategory, iOrderId, "Remarks");
            DataRow oObject = oInput.Tables["INPUT_CR_OBJECTS"].NewRow();
            oObject["PROCESS_ID"] = 1;
            oObject["OBJECT_ID"] = iPart;
            oObject["OBJECT_TYPE"] = (int)Wrench_Shared.CEnumerator.Objects.PART;
            oObject["INT_REV_NO"] = 0;
            oObject["NEXT_USER_REV_NO_VALUE"] = "B";
            oObject["NEXT_USER_REV_NO_INDEX"] = 1;
            oInput.Tables["INPUT_CR_OBJECTS"].Rows.Add(oObject);
            oInput.Tables["INPUT_CR_REQUESTS"].Rows.Add(1, iPart, (int)Wrench_Shared.CEnumerator.Objects.PART, sChange, sReason, System.DBNull.Value, System.DBNull.Value, "Request");
            Assert.True(oChange.CreateCR(oInput) == ReturnCode.Success, string.Join(" | ", System.Linq.Enumerable.Select(oBaton.Messages, m => m.Message)));
            return oChange;
        }

        /// <summary>A released workflow team (stages 1 and 2) made on a session of the login.</summary>
        /// <summary>The change request's request is accepted ("Fits") by ADMIN once he may edit the part's node.</summary>
        private static void AcceptedByAnEditor(CBaton oBaton, CChangeManagement oChange, int iNode, int iCrId)
        {
            TestSession.GrantOnNode(oBaton, iNode, "ADMIN", (int)CEnumerator.Part.Security.Edit);
            DataSet oAccept = oChange.GetSchemaAcceptRequest();
            DataRow oAcceptRow = oAccept.Tables["INPUT_MAIN"].NewRow();
            oAcceptRow["PROCESS_ID"] = 1;
            oAcceptRow["CR_ID"] = iCrId;
            oAccept.Tables["INPUT_MAIN"].Rows.Add(oAcceptRow);
            oAccept.Tables["INPUT_CR_REQUESTS"].Rows.Add(1, System.Convert.ToInt32(TestSession.Scalar("SELECT REQUEST_ID FROM CR_REQUESTS WHERE CR_ID = {0}::int", iCrId.ToString())), "Fits");
            Assert.Equal(ReturnCode.Success, oChange.AcceptRequest(oAccept));
        }

        internal static int ReleasedTeam(int iLoginId)
        {
            string sToken = TestSession.Open(iLoginId);
            int iTeamId = MasterSetupTests.NewTeam(sToken, TestSession.Unique("Team"));
            TestSession.AssertSucceeded(new GateWay.CMaster().ReleaseWFTeamMaster(new Wrench_DataContract.Master.WorkFlowTeamMasterRequest { Token = sToken, wfTeamMaster = new System.Collections.Generic.List<Wrench_DataContract.Master.WorkFlowTeamMaster> { new Wrench_DataContract.Master.WorkFlowTeamMaster { PROCESS_ID = 1, wfTeamMasterInfo = new Wrench_DataContract.Master.WfTeamMasterInfo { WF_TEAM_ID = iTeamId, WF_ID = System.Convert.ToInt32(TestSession.Scalar("SELECT WF_ID FROM WF_TEAM_MST WHERE WF_TEAM_ID = {0}", iTeamId.ToString())) } } } }));
            return iTeamId;
        }

        /// <summary>A user signed in with a project of his, the change request genealogy node and a category numbered as the login.</summary>
        private static int ProjectWithCategory(int iLoginId, out CBaton oBaton)
        {
            oBaton = ProjectTests.SignedIn(iLoginId);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(iLoginId, oBaton), TestSession.Unique("P44"));
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) SELECT 65949, {0}::int, 1, 'CR', 'Change requests', '65949' WHERE NOT EXISTS (SELECT 1 FROM GENEALOGY WHERE OBJECT = {0}::int) RETURNING GENO_KEY", ((int)Wrench_Shared.CEnumerator.Objects.CR).ToString());
            TestSession.Query("INSERT INTO CR_CATEGORY_MSTR (CATEGORY_ID, CATEGORY_NAME) VALUES ({0}::int, 'Design') ON CONFLICT DO NOTHING RETURNING CATEGORY_ID", iLoginId.ToString());
            return iOrderId;
        }

        /// <summary>Two change requests pass their custom-property check (the change request genealogy node) and are written; GetCRDetails reads one's header.</summary>
        [Fact]
        public void ChangeRequestsAreCreatedPastTheirCustomPropertyCheck()
        {
            int iOrderId = ProjectWithCategory(65900, out CBaton oBaton);
            CChangeManagement oChange = new CChangeManagement(ref oBaton);
            foreach (string sRefNo in new[] { TestSession.Unique("CR1"), TestSession.Unique("CR2") })
            {
                DataSet oInput = oChange.GetSchemaCreateCR();
                oInput.Tables["INPUT_MAIN"].Rows.Add(1, sRefNo, 0, 65900, iOrderId, "Remarks");
                Assert.True(oChange.CreateCR(oInput) == ReturnCode.Success, string.Join(" | ", System.Linq.Enumerable.Select(oBaton.Messages, m => m.Message)));
            }
            Assert.Equal("2", TestSession.Scalar("SELECT count(*) FROM CR_MST WHERE ORDER_ID = {0}::int AND CR_CATEGORY = 65900", iOrderId.ToString()).ToString());
            long iCrId = System.Convert.ToInt64(TestSession.Scalar("SELECT max(CR_ID) FROM CR_MST WHERE ORDER_ID = {0}::int", iOrderId.ToString()));
            // GetCRList (CHANGEMANAGEMENT #18) lists both, filtered on their project; no request is refused.
            Wrench_DataContract.Utilities.DataResponse oResponse = new Wrench_DataContract.Utilities.DataResponse();
            Wrench_DataContract.Utilities.DataRequest oList = new Wrench_DataContract.Utilities.DataRequest { filterCriteria = new System.Collections.Generic.List<Wrench_DataContract.Utilities.FilterCriteria> { new Wrench_DataContract.Utilities.FilterCriteria { PROPERTY = "ORDER_ID", PROPERTY_VALUE = iOrderId.ToString(), OPERATOR = (int)CEnumerator.Utilities.Operator.EqualTo, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.INTEGER } } };
            oChange.GetCRList(oList, ref oResponse);
            Assert.Equal(iCrId.ToString(), TestSession.Field(oResponse.DataList["CR_LIST"][1], "CR_ID").ToString());
            Assert.Equal(2, oResponse.DataList["CR_LIST"].Count);
            oChange.GetCRList(null, ref oResponse);
            Assert.Contains(oBaton.Messages, m => m.Message == "The input is missing or not valid.");
            oResponse = new Wrench_DataContract.Utilities.DataResponse();
            Assert.Equal(ReturnCode.Success, oChange.GetCRDetails(TestSession.Request(null, ("CR_ID", iCrId), ("CR_PROPERTIES", 0L)), ref oResponse));
            Assert.Single(oResponse.DataList["CR_HDR"]);
            oResponse = new Wrench_DataContract.Utilities.DataResponse();
            Assert.Equal(ReturnCode.Success, oChange.GetCRDetails(TestSession.Request(null, ("CR_ID", iCrId)), ref oResponse));
            Assert.Equal(new[] { "CR_ATTACHMENTS", "CR_HDR", "CR_OBJECTS", "CR_OBJECT_ATTACHMENTS", "CR_OBJECT_RESOURCES", "CR_REQUESTS", "CR_REQUEST_ATTACHMENTS", "CR_REQUEST_COMMENTS" }, System.Linq.Enumerable.OrderBy(oResponse.DataList.Keys, k => k, System.StringComparer.Ordinal));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oChange.SubmitCR(new SubmitCR { CR_ID = (int)iCrId, PROCESS_ID = 1, submitWFDetails = new SubmitWFDetails(), submitWFResources = new System.Collections.Generic.List<SubmitWFResource>() }));
            Assert.Contains(oBaton.Messages, m => m.Message == "The change request has no objects.");
            oBaton.Messages.Clear();
            DataSet oApprove = oChange.GetSchemaApproveCR();
            oApprove.Tables["INPUT_MAIN"].Rows.Add(1, iCrId, 0, 0, 0);
            Assert.NotEqual(ReturnCode.Success, oChange.ApproveCR(oApprove));
            Assert.Contains(oBaton.Messages, m => m.Message == "Only a submitted change request can be approved.");
            oBaton.Messages.Clear();
            DataSet oAccept = oChange.GetSchemaAcceptRequest();
            DataRow oAcceptRow = oAccept.Tables["INPUT_MAIN"].NewRow();
            oAcceptRow["PROCESS_ID"] = 1;
            oAcceptRow["CR_ID"] = iCrId;
            oAccept.Tables["INPUT_MAIN"].Rows.Add(oAcceptRow);
            oAccept.Tables["INPUT_CR_REQUESTS"].Rows.Add(1, 65999, "Accepted");
            Assert.NotEqual(ReturnCode.Success, oChange.AcceptRequest(oAccept));
            Assert.Contains(oBaton.Messages, m => m.Message == "The request does not exist in the change request.");
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oChange.FlushCRWorkflow(new FlushCRWF { CR_ID = (int)iCrId, PROCESS_ID = 1 }));
            Assert.Contains(oBaton.Messages, m => m.Message == "The change request has no workflow in progress.");
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oChange.CloseCR(new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = (int)iCrId } }));
            Assert.Contains(oBaton.Messages, m => m.Message == "Only a completed change request can be closed.");
            // A part added by UpdateCR must be in the change request's project (CHANGEMANAGEMENT #17: its documents, DOC_INFO, and parts, PART_ORDER).
            int iGear = ApprovedPart(oBaton, "Gear", out int _);
            CR oAdd = new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = (int)iCrId }, cRObjects = new System.Collections.Generic.List<CRObject> { new CRObject { cRObjectDetails = new CRObjectDetails { OPERATION_ID = 0, OBJECT_ID = iGear, OBJECT_TYPE = (int)CEnumerator.Objects.PART, NEXT_USER_REV_NO_VALUE = "B", NEXT_USER_REV_NO_INDEX = "1" } } } };
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oChange.UpdateCR(oAdd));
            Assert.Contains(oBaton.Messages, m => m.Message == "The object is not in the project of the change request.");
            TestSession.Query("INSERT INTO PART_ORDER (PART_ID, INT_REV_NO, ORDER_ID) VALUES ({1}::int, 0, {0}::int) RETURNING PART_ID", iOrderId.ToString(), iGear.ToString());
            oBaton.Messages.Clear();
            Assert.True(oChange.UpdateCR(oAdd) == ReturnCode.Success, string.Join(" | ", System.Linq.Enumerable.Select(oBaton.Messages, m => m.Message)));
            oResponse = new Wrench_DataContract.Utilities.DataResponse();
            Assert.Equal(ReturnCode.Success, oChange.GetCRDetails(TestSession.Request(null, ("CR_ID", iCrId), ("CR_PROPERTIES", new System.Collections.Generic.List<int> { 3 })), ref oResponse));
            Assert.Equal(iGear.ToString(), TestSession.Field(System.Linq.Enumerable.Single(oResponse.DataList["CR_OBJECTS"]), "OBJECT_ID").ToString());
            Assert.Equal(ReturnCode.Success, oChange.RemoveCR(new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = (int)iCrId } }));
            Assert.Equal("1", TestSession.Scalar("SELECT count(*) FROM CR_MST WHERE ORDER_ID = {0}::int AND CR_CATEGORY = 65900", iOrderId.ToString()).ToString());
            iCrId = System.Convert.ToInt64(TestSession.Scalar("SELECT max(CR_ID) FROM CR_MST WHERE ORDER_ID = {0}::int", iOrderId.ToString()));
            // A new change request is rejected only where its category approves without submission (ValidateRejectCR, message 92).
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oChange.RejectCR(new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = (int)iCrId } }));
            Assert.Contains(oBaton.Messages, m => m.Message == "A change request of this category cannot be rejected before it is submitted.");
            TestSession.Query("UPDATE CR_CATEGORY_MSTR SET APPROVE_CR_WITHOUT_SUBMISSION = 1 WHERE CATEGORY_ID = 65900 RETURNING CATEGORY_ID");
            // Its notification goes to the change request's creator and submitter (CHANGEMANAGEMENT #51/#45@CChangeManagement.AcceptRequest).
            Assert.Equal(ReturnCode.Success, oChange.RejectCR(new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = (int)iCrId } }));
            oResponse = new Wrench_DataContract.Utilities.DataResponse();
            Assert.Equal(ReturnCode.Success, oChange.GetCRDetails(TestSession.Request(null, ("CR_ID", iCrId), ("CR_PROPERTIES", 0L)), ref oResponse));
            Assert.Equal(((int)Wrench_Shared.CEnumerator.ChangeProposal.Status.Rejected).ToString(), TestSession.Field(oResponse.DataList["CR_HDR"][0], "STATUS").ToString());
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oChange.RejectCR(new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = (int)iCrId } }));
            Assert.Contains(oBaton.Messages, m => m.Message == "The change request is already completed or rejected.");
        }

        /// <summary>
        /// A change request on an approved part (CR_OBJECTS) is created and read back with its object and request,
        /// its request is not accepted before the change request is submitted.
        /// </summary>
        [Fact]
        public void ChangeRequestOnAPartIsCreatedAndReadBack()
        {
            int iOrderId = ProjectWithCategory(66650, out CBaton oBaton);
            CChangeManagement oChange = CreatedOnAPart(oBaton, 66650, iOrderId, "Bearing housing", "Change the bore", "Wrong bore", out int iPartNode, out int iPart);
            long iCrId = System.Convert.ToInt64(TestSession.Scalar("SELECT max(CR_ID) FROM CR_MST WHERE ORDER_ID = {0}::int", iOrderId.ToString()));
            Wrench_DataContract.Utilities.DataResponse oResponse = new Wrench_DataContract.Utilities.DataResponse();
            Assert.Equal(ReturnCode.Success, oChange.GetCRDetails(TestSession.Request(null, ("CR_ID", iCrId), ("CR_PROPERTIES", new System.Collections.Generic.List<int> { 0, 1, 3, 5, 6, 7, 8 })), ref oResponse));
            Assert.Equal(iPart.ToString(), TestSession.Field(System.Linq.Enumerable.Single(oResponse.DataList["CR_OBJECTS"]), "OBJECT_ID").ToString());
            Assert.Equal("Change the bore", TestSession.Field(System.Linq.Enumerable.Single(oResponse.DataList["CR_REQUESTS"]), "CHANGE_DESCRIPTION").ToString());
            // A new change request is a draft: its header is updated and read back.
            Assert.True(oChange.UpdateCR(new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = (int)iCrId, REMARKS = "Bore to be checked" } }) == ReturnCode.Success, string.Join(" | ", System.Linq.Enumerable.Select(oBaton.Messages, m => m.Message)));
            oResponse = new Wrench_DataContract.Utilities.DataResponse();
            Assert.Equal(ReturnCode.Success, oChange.GetCRDetails(TestSession.Request(null, ("CR_ID", iCrId), ("CR_PROPERTIES", 0L)), ref oResponse));
            Assert.Equal("Bore to be checked", TestSession.Field(System.Linq.Enumerable.Single(oResponse.DataList["CR_HDR"]), "REMARKS").ToString());
            // Its request is not accepted before the change request is submitted (a new request has status 0).
            oBaton.Messages.Clear();
            DataSet oAccept = oChange.GetSchemaAcceptRequest();
            DataRow oAcceptRow = oAccept.Tables["INPUT_MAIN"].NewRow();
            oAcceptRow["PROCESS_ID"] = 1;
            oAcceptRow["CR_ID"] = iCrId;
            oAccept.Tables["INPUT_MAIN"].Rows.Add(oAcceptRow);
            oAccept.Tables["INPUT_CR_REQUESTS"].Rows.Add(1, TestSession.Scalar("SELECT REQUEST_ID FROM CR_REQUESTS WHERE CR_ID = {0}::int", iCrId.ToString()), "Accepted");
            Assert.NotEqual(ReturnCode.Success, oChange.AcceptRequest(oAccept));
            Assert.Contains(oBaton.Messages, m => m.Message == "The change request must be submitted before its requests are accepted.");
            Assert.DoesNotContain(oBaton.Messages, m => m.Message == "The change request is already accepted, rejected or closed." || m.Message == "The request is already accepted.");
            // Nor while the document of its object is checked out (BizLogic #15@CChangeManagement.ValidateAcceptRequest; its object is pointed at one for this call).
            TestSession.Query("INSERT INTO FILE_INDEX (FILE_ID, IS_CHECKEDOUT) VALUES (66652, 1) ON CONFLICT DO NOTHING RETURNING FILE_ID");
            TestSession.Query("INSERT INTO DOC_INFO (IDOC_ID, FILE_ID) VALUES (66652, 66652) ON CONFLICT DO NOTHING RETURNING IDOC_ID");
            TestSession.Query("UPDATE CR_OBJECTS SET OBJECT_TYPE = 0, OBJECT_ID = 66652 WHERE CR_ID = {0}::int RETURNING CR_OBJ_ID", iCrId.ToString());
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oChange.AcceptRequest(oAccept));
            Assert.Contains(oBaton.Messages, m => m.Message == "The object of the request is checked out.");
            TestSession.Query("UPDATE CR_OBJECTS SET OBJECT_TYPE = {1}::int, OBJECT_ID = {2}::int WHERE CR_ID = {0}::int RETURNING CR_OBJ_ID", iCrId.ToString(), ((int)Wrench_Shared.CEnumerator.Objects.PART).ToString(), iPart.ToString());
            // RejectRequest (CHANGEMANAGEMENT #1-#3/#60/#61@CChangeManagement.RejectRequest): a new request is rejected only where its category
            // approves without submission; rejected, it is read back by GetCRDetails with its comment, and not rejected twice.
            oBaton.Messages.Clear();
            int iRequestId = System.Convert.ToInt32(TestSession.Scalar("SELECT REQUEST_ID FROM CR_REQUESTS WHERE CR_ID = {0}::int", iCrId.ToString()));
            // RevokeRequest asks the Part READ_EDIT right on a part and the Document WRITE right on a document (work in progress, at a node of
            // its own), each the object's Edit: refused without it; with it the open request's revocation is written on the request and its object row.
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (81141, {0}::int, 1, 'CRDOCS', 'Documents', '81141') RETURNING GENO_KEY", ((int)CEnumerator.Objects.DOCUMENT).ToString());
            TestSession.Query("INSERT INTO FILE_INDEX (FILE_ID, IS_CHECKEDOUT) VALUES (81142, 0) RETURNING FILE_ID");
            TestSession.Query("INSERT INTO DOC_INFO (IDOC_ID, FILE_ID, GENO_KEY, DOC_STATUS) VALUES (81142, 81142, 81141, 0) RETURNING IDOC_ID");
            CRRequests oRevoke = new CRRequests { CR_ID = (int)iCrId, cRRequestList = new System.Collections.Generic.List<CRRequestListItem> { new CRRequestListItem { REQUEST_ID = iRequestId } } };
            foreach ((CEnumerator.Objects eType, int iObject, int iNode, int iRight) in new[] { (CEnumerator.Objects.DOCUMENT, 81142, 81141, (int)CEnumerator.Document.Security.EditWorkInProgress), (CEnumerator.Objects.PART, iPart, iPartNode, (int)CEnumerator.Part.Security.Edit) })
            {
                TestSession.Query("UPDATE CR_OBJECTS SET OBJECT_TYPE = {1}::int, OBJECT_ID = {2}::int WHERE CR_ID = {0}::int RETURNING CR_OBJ_ID", iCrId.ToString(), ((int)eType).ToString(), iObject.ToString());
                oRevoke.cRRequestList[0].COMMENTS = "Kept " + iObject;
                oBaton.Messages.Clear();
                Assert.NotEqual(ReturnCode.Success, oChange.RevokeRequest(oRevoke));
                Assert.Contains(oBaton.Messages, m => m.Message.StartsWith("You have not been given the right to edit"));
                TestSession.GrantOnNode(oBaton, iNode, "ADMIN", iRight);
                oBaton.Messages.Clear();
                Assert.True(oChange.RevokeRequest(oRevoke) == ReturnCode.Success, string.Join(" | ", System.Linq.Enumerable.Select(oBaton.Messages, m => m.Message)));
                Assert.Equal("Kept " + iObject + "|Kept " + iObject, TestSession.Scalar("SELECT R.REVOKED_REMARKS || '|' || O.REVOKED_REMARKS FROM CR_REQUESTS R JOIN CR_OBJECTS O ON O.CR_OBJ_ID = R.CR_OBJ_ID WHERE R.REQUEST_ID = {0}", iRequestId.ToString()));
            }
            CRRequests oReject = new CRRequests { CR_ID = (int)iCrId, cRRequestList = new System.Collections.Generic.List<CRRequestListItem> { new CRRequestListItem { REQUEST_ID = iRequestId, COMMENTS = "Bore stays" } } };
            Assert.NotEqual(ReturnCode.Success, oChange.RejectRequest(oReject));
            Assert.Contains(oBaton.Messages, m => m.Message == "The approval of the change request has not started.");
            TestSession.Query("UPDATE CR_CATEGORY_MSTR SET APPROVE_CR_WITHOUT_SUBMISSION = 1 WHERE CATEGORY_ID = 66650 RETURNING CATEGORY_ID");
            // RejectCR (ValidateRejectCR) refuses a change request while a request is still open (Requested, a new request).
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oChange.RejectCR(new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = (int)iCrId } }));
            Assert.Contains(oBaton.Messages, m => m.Message == "The change request cannot be rejected in its status.");
            oBaton.Messages.Clear();
            Assert.True(oChange.RejectRequest(oReject) == ReturnCode.Success, string.Join(" | ", System.Linq.Enumerable.Select(oBaton.Messages, m => m.Message)));
            oResponse = new Wrench_DataContract.Utilities.DataResponse();
            Assert.Equal(ReturnCode.Success, oChange.GetCRDetails(TestSession.Request(null, ("CR_ID", iCrId), ("CR_PROPERTIES", new System.Collections.Generic.List<int> { 0, 1, 3, 5, 6, 7, 8 })), ref oResponse));
            Assert.Equal(((int)Wrench_Shared.CEnumerator.ChangeManagement.Status.REJECTED).ToString(), TestSession.Field(System.Linq.Enumerable.Single(oResponse.DataList["CR_REQUESTS"]), "REQUEST_STATUS").ToString());
            Assert.Equal("Bore stays", TestSession.Field(System.Linq.Enumerable.Single(oResponse.DataList["CR_REQUEST_COMMENTS"]), "COMMENT").ToString());
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oChange.RejectRequest(oReject));
            Assert.Contains(oBaton.Messages, m => m.Message == "The request is already rejected.");
            // Its only request rejected, the change request itself is rejected (the notification mail stops at CHANGEMANAGEMENT #51).
            oChange.RejectCR(new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = (int)iCrId } });
            Assert.Equal(((int)Wrench_Shared.CEnumerator.ChangeProposal.Status.Rejected).ToString(), TestSession.Scalar("SELECT STATUS FROM CR_MST WHERE CR_ID = {0}::int", iCrId.ToString()).ToString());
            // Rejected, it is no draft: it is not updated.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oChange.UpdateCR(new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = (int)iCrId, REMARKS = "Bore checked" } }));
            Assert.Contains(oBaton.Messages, m => m.Message == "The change request can be changed only while it is a draft or waiting to be submitted.");
            oBaton.Messages.Clear();
            // RevokeRequest reads the change request's status first (CHANGEMANAGEMENT #20236): an unknown one is refused.
            Assert.NotEqual(ReturnCode.Success, oChange.RevokeRequest(new CRRequests { CR_ID = 66699, cRRequestList = new System.Collections.Generic.List<CRRequestListItem>() }));
            Assert.Contains(oBaton.Messages, m => m.Message == "The change request does not exist.");
        }

        /// <summary>
        /// RejectRequest rejects a request given without a comment (its remarks are optional); a request that is not in
        /// the change request is refused with its message.
        /// </summary>
        [Fact]
        public void RequestIsRejectedWithoutAComment()
        {
            int iOrderId = ProjectWithCategory(66670, out CBaton oBaton);
            CChangeManagement oChange = CreatedOnAPart(oBaton, 66670, iOrderId, "Flange", "Change the holes", "Misaligned", out int iPartNode, out int _);
            int iCrId = System.Convert.ToInt32(TestSession.Scalar("SELECT max(CR_ID) FROM CR_MST WHERE ORDER_ID = {0}::int", iOrderId.ToString()));
            int iRequestId = System.Convert.ToInt32(TestSession.Scalar("SELECT REQUEST_ID FROM CR_REQUESTS WHERE CR_ID = {0}::int", iCrId.ToString()));
            TestSession.Query("UPDATE CR_CATEGORY_MSTR SET APPROVE_CR_WITHOUT_SUBMISSION = 1 WHERE CATEGORY_ID = 66670 RETURNING CATEGORY_ID");
            TestSession.GrantOnNode(oBaton, iPartNode, "ADMIN", (int)CEnumerator.Part.Security.Edit);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oChange.RejectRequest(new CRRequests { CR_ID = iCrId, cRRequestList = new System.Collections.Generic.List<CRRequestListItem> { new CRRequestListItem { REQUEST_ID = 66679 } } }));
            Assert.Contains(oBaton.Messages, m => m.Message == "The list of requests is missing or wrong.");
            oBaton.Messages.Clear();
            Assert.True(oChange.RejectRequest(new CRRequests { CR_ID = iCrId, cRRequestList = new System.Collections.Generic.List<CRRequestListItem> { new CRRequestListItem { REQUEST_ID = iRequestId } } }) == ReturnCode.Success, string.Join(" | ", System.Linq.Enumerable.Select(oBaton.Messages, m => m.Message)));
            Assert.Equal(((int)Wrench_Shared.CEnumerator.ChangeManagement.Status.REJECTED).ToString(), TestSession.Scalar("SELECT REQUEST_STATUS FROM CR_REQUESTS WHERE REQUEST_ID = {0}", iRequestId.ToString()).ToString());
        }

        /// <summary>
        /// A change request on a part is submitted with a released workflow team; SubmitCR starts the team's run on it
        /// as RUN_ASSIGN (the start whose input it builds); it is not approved at the first stage, and FlushCRWorkflow ends the run.
        /// </summary>
        [Fact]
        public void SubmittedChangeRequestStartsItsWorkflowAndIsFlushed()
        {
            int iTeamId = ReleasedTeam(67920);
            int iOrderId = ProjectWithCategory(67921, out CBaton oBaton);
            CChangeManagement oChange = CreatedOnAPart(oBaton, 67921, iOrderId, "Gear", "Change the teeth", "Worn", out int iPartNode, out int _);
            int iCrId = System.Convert.ToInt32(TestSession.Scalar("SELECT max(CR_ID) FROM CR_MST WHERE ORDER_ID = {0}::int", iOrderId.ToString()));
            int iAdmin = System.Convert.ToInt32(TestSession.Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = {0}", "ADMIN"));
            oBaton.Messages.Clear();
            // Other tests' runs may share the change request's id as their object's: the runs are counted before the submit.
            long lRuns = System.Convert.ToInt64(TestSession.Scalar("SELECT count(*) FROM WF_RUN WHERE OBJECT_ID = {0}::int", iCrId.ToString()));
            System.Func<int, SubmitCR> fnSubmit = iFirstStage => new SubmitCR { CR_ID = iCrId, PROCESS_ID = 1, submitWFDetails = new SubmitWFDetails { WF_ID = iTeamId, MAIL_REQUIRED = "0", APPROVAL_OF_STAGE = "0", TASK_FOR_NEXT_STAGE = "", TASK_FOR_NEXT_STAGE_CC_USER = "" }, submitWFResources = new System.Collections.Generic.List<SubmitWFResource> { new SubmitWFResource { USER_ID = iAdmin, STAGE_ID = iFirstStage, RESOURCE_TYPE = (int)CEnumerator.Workflow.ResourceType.Resource }, new SubmitWFResource { USER_ID = iAdmin, STAGE_ID = 2, RESOURCE_TYPE = (int)CEnumerator.Workflow.ResourceType.Resource } } };
            // Reviewers on a stage the team does not have: the start is refused and the submit rolled back (still new, no run).
            Assert.NotEqual(ReturnCode.Success, oChange.SubmitCR(fnSubmit(9)));
            Assert.Contains(oBaton.Messages, m => m.Message == "The stage is not a stage of the workflow team.");
            Assert.Equal(("0", lRuns), (TestSession.Scalar("SELECT STATUS FROM CR_MST WHERE CR_ID = {0}::int", iCrId.ToString()).ToString(), System.Convert.ToInt64(TestSession.Scalar("SELECT count(*) FROM WF_RUN WHERE OBJECT_ID = {0}::int", iCrId.ToString()))));
            ReturnCode eSubmit = oChange.SubmitCR(fnSubmit(1));
            // The run starts on the change request as a workflow object (OBJECT_TYPE 3, stored as DCR); only the mail warns.
            Assert.NotEqual(ReturnCode.Failure, eSubmit);
            Assert.Equal(("1", lRuns + 1, "0"), (TestSession.Scalar("SELECT STATUS FROM CR_MST WHERE CR_ID = {0}::int AND SUBMITTED_BY IS NOT NULL", iCrId.ToString()).ToString(), System.Convert.ToInt64(TestSession.Scalar("SELECT count(*) FROM WF_RUN WHERE OBJECT_ID = {0}::int", iCrId.ToString())), TestSession.Scalar("SELECT STATUS FROM WF_RUN WHERE OBJECT_ID = {0}::int AND OBJECT_TYPE = 'DCR'", iCrId.ToString()).ToString()));
            oBaton.Messages.Clear();
            DataSet oApprove = oChange.GetSchemaApproveCR();
            oApprove.Tables["INPUT_MAIN"].Rows.Add(1, iCrId, 0, 0, 0);
            Assert.NotEqual(ReturnCode.Success, oChange.ApproveCR(oApprove));
            Assert.Contains(oBaton.Messages, m => m.Message == "The workflow can be completed only at its end stage.");
            // Once submitted, its request is accepted by a user who may edit the part (1, with the acceptance on the request and its
            // object row, and a comment).
            AcceptedByAnEditor(oBaton, oChange, iPartNode, iCrId);
            Assert.Equal("1 1 Fits 1", TestSession.Scalar("SELECT R.REQUEST_STATUS || ' ' || O.REQUEST_STATUS || ' ' || O.ACCEPTED_REMARKS || ' ' || (SELECT count(*) FROM CR_REQUEST_COMMENTS C WHERE C.REQUEST_ID = R.REQUEST_ID) FROM CR_REQUESTS R JOIN CR_OBJECTS O ON O.CR_OBJ_ID = R.CR_OBJ_ID WHERE R.CR_ID = {0}::int AND R.ACCEPTED_BY IS NOT NULL", iCrId.ToString()).ToString());
            // The flush ends the run and puts the change request back in the backlog (2), its submission cleared.
            Assert.Equal(ReturnCode.Success, oChange.FlushCRWorkflow(new FlushCRWF { CR_ID = iCrId, PROCESS_ID = 1 }));
            Assert.Equal(("2", "4"), (TestSession.Scalar("SELECT STATUS FROM CR_MST WHERE CR_ID = {0}::int AND SUBMITTED_BY IS NULL AND SUBMITTED_ON IS NULL", iCrId.ToString()).ToString(), TestSession.Scalar("SELECT STATUS FROM WF_RUN WHERE OBJECT_ID = {0}::int AND OBJECT_TYPE = 'DCR'", iCrId.ToString()).ToString()));
        }

        /// <summary>
        /// A change request submitted with a starting stage is started and sent on into that stage (RUN, the engine's send,
        /// which takes a change request at the Active status SubmitCR writes); one whose starting stage has no owner stays at its
        /// first stage, with a warning.
        /// </summary>
        [Fact]
        public void SubmittedChangeRequestRunsIntoItsStartingStage()
        {
            int iTeamId = ReleasedTeam(71700);
            int iOrderId = ProjectWithCategory(71701, out CBaton oBaton);
            int iAdmin = System.Convert.ToInt32(TestSession.Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = {0}", "ADMIN"));
            foreach (bool bOwner in new[] { true, false })
            {
                CChangeManagement oChange = CreatedOnAPart(oBaton, 71701, iOrderId, "Gear", "Change the teeth", "Worn", out int iPartNode, out int _);
                int iCrId = System.Convert.ToInt32(TestSession.Scalar("SELECT max(CR_ID) FROM CR_MST WHERE ORDER_ID = {0}::int", iOrderId.ToString()));
                oBaton.Messages.Clear();
                System.Collections.Generic.List<SubmitWFResource> loResources = new System.Collections.Generic.List<SubmitWFResource> { new SubmitWFResource { USER_ID = iAdmin, STAGE_ID = 1, RESOURCE_TYPE = (int)CEnumerator.Workflow.ResourceType.Resource }, new SubmitWFResource { USER_ID = iAdmin, STAGE_ID = 2, RESOURCE_TYPE = (int)(bOwner ? CEnumerator.Workflow.ResourceType.OwnerRole : CEnumerator.Workflow.ResourceType.CC) } };
                ReturnCode eSubmit = oChange.SubmitCR(new SubmitCR { CR_ID = iCrId, PROCESS_ID = 1, submitWFDetails = new SubmitWFDetails { WF_ID = iTeamId, MAIL_REQUIRED = "0", APPROVAL_OF_STAGE = "0", TASK_FOR_NEXT_STAGE = "", TASK_FOR_NEXT_STAGE_CC_USER = "", STARTING_STAGE_ID = 2 }, submitWFResources = loResources });
                // Submitted either way (Active, 1); the run's open routing entries are those of the stage it has reached.
                Assert.Equal(bOwner ? ReturnCode.Success : ReturnCode.WarningInExecution, eSubmit);
                Assert.Equal(("1", bOwner ? "2" : "1"), (TestSession.Scalar("SELECT STATUS FROM CR_MST WHERE CR_ID = {0}::int", iCrId.ToString()).ToString(), TestSession.Scalar("SELECT string_agg(DISTINCT H.SENT_TO_STAGE_ID::text, ',') FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID WHERE R.OBJECT_ID = {0}::int AND R.OBJECT_TYPE = 'DCR' AND H.STATUS = 0", iCrId.ToString()).ToString()));
                if (bOwner)
                {
                    // At its end stage, once its request is accepted, it is approved (its run completed, Completed: ChangeProposal's APPROVED) and closed.
                    AcceptedByAnEditor(oBaton, oChange, iPartNode, iCrId);
                    DataSet oApprove = oChange.GetSchemaApproveCR();
                    oApprove.Tables["INPUT_MAIN"].Rows.Add(1, iCrId, 0, 0, 0);
                    Assert.True(oChange.ApproveCR(oApprove) == ReturnCode.Success, string.Join(" | ", System.Linq.Enumerable.Select(oBaton.Messages, m => m.Message)));
                    System.Func<string> fnStatus = () => { Wrench_DataContract.Utilities.DataResponse oRead = new Wrench_DataContract.Utilities.DataResponse(); Assert.True(oChange.GetCRDetails(TestSession.Request(null, ("CR_ID", (long)iCrId), ("CR_PROPERTIES", 0L)), ref oRead) == ReturnCode.Success, string.Join(" | ", System.Linq.Enumerable.Select(oBaton.Messages, m => m.Message))); return TestSession.Field(oRead.DataList["CR_HDR"][0], "STATUS").ToString(); };
                    Assert.Equal(((int)CEnumerator.ChangeProposal.Status.Completed).ToString(), fnStatus());
                    Assert.Equal("4", TestSession.Scalar("SELECT STATUS FROM WF_RUN WHERE OBJECT_ID = {0}::int AND OBJECT_TYPE = 'DCR'", iCrId.ToString()).ToString());
                    Assert.Equal(ReturnCode.Success, oChange.CloseCR(new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = iCrId } }));
                    Assert.Equal(((int)CEnumerator.ChangeProposal.Status.Closed).ToString(), fnStatus());
                    Assert.NotEqual(ReturnCode.Success, oChange.CloseCR(new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = iCrId } }));
                }
            }
            Assert.Contains(oBaton.Messages, m => m.Message == "Every stage the run is sent on to needs a stage owner among its resources.");
        }

        [Fact]
        public void ChangeRequestWithAnUnknownCategoryOrIdIsRefused()
        {
            CBaton oBaton = ProjectTests.SignedIn(24000);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(24000, oBaton), TestSession.Unique("P44"));
            CChangeManagement oChange = new CChangeManagement(ref oBaton);
            DataSet oInput = oChange.GetSchemaCreateCR();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, TestSession.Unique("CR"), 0, 24999, iOrderId, "Remarks");
            oInput.Tables["INPUT_CR_REQUESTS"].Rows.Add(1, 24999, (int)Wrench_Shared.CEnumerator.Objects.PART, "Change the bore", "Wrong bore", 24999, System.DBNull.Value, "Request");

            Assert.Equal(ReturnCode.Failure, oChange.CreateCR(oInput));
            Assert.Contains(oBaton.Messages, m => m.Message == "The change request category does not exist.");
            Assert.Contains(oBaton.Messages, m => m.Message == "The cause code of the change request does not exist.");
            Assert.Contains(oBaton.Messages, m => m.Message == "A request of the change request names an object that is not one of its objects.");

            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oChange.UpdateCR(new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = 24999, REMARKS = "Revised" } }));
            Assert.Contains(oBaton.Messages, m => m.Message == "The change request does not exist.");
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oChange.CloseCR(new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = 24999 } }));
            Assert.Equal(new[] { "The change request does not exist." }, System.Linq.Enumerable.Select(oBaton.Messages, m => m.Message));
        }

        /// <summary>GetCRList gives success with the change requests it read.</summary>
        [Fact]
        public void TheChangeRequestListReturnsSuccess()
        {
            int iOrderId = ProjectWithCategory(65963, out CBaton oBaton);
            CChangeManagement oChange = new CChangeManagement(ref oBaton);
            DataSet oInput = oChange.GetSchemaCreateCR();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, TestSession.Unique("CR"), 0, 65963, iOrderId, "Remarks");
            Assert.True(oChange.CreateCR(oInput) == ReturnCode.Success, string.Join(" | ", System.Linq.Enumerable.Select(oBaton.Messages, m => m.Message)));
            Wrench_DataContract.Utilities.DataResponse oResponse = new Wrench_DataContract.Utilities.DataResponse();
            Wrench_DataContract.Utilities.DataRequest oList = new Wrench_DataContract.Utilities.DataRequest { filterCriteria = new System.Collections.Generic.List<Wrench_DataContract.Utilities.FilterCriteria> { new Wrench_DataContract.Utilities.FilterCriteria { PROPERTY = "ORDER_ID", PROPERTY_VALUE = iOrderId.ToString(), OPERATOR = (int)CEnumerator.Utilities.Operator.EqualTo, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.INTEGER } } };
            Assert.Equal(ReturnCode.Success, oChange.GetCRList(oList, ref oResponse));
            Assert.Single(oResponse.DataList["CR_LIST"]);
        }

        /// <summary>
        /// UpdateCR gives an object of a change request its users (CR_OBJECT_RESOURCES) and removes one of them (resource
        /// operation 2, CHANGEMANAGEMENT #16); the other stays. The object entry leaves the object as it is (operation 3).
        /// </summary>
        [Fact]
        public void AUserRemovedFromAChangeRequestObjectIsGoneAndTheOtherStays()
        {
            int iOrderId = ProjectWithCategory(66680, out CBaton oBaton);
            CChangeManagement oChange = CreatedOnAPart(oBaton, 66680, iOrderId, "Pump casing", "Thicker wall", "Leaks", out int _, out int iPart);
            int iCrId = System.Convert.ToInt32(TestSession.Scalar("SELECT max(CR_ID) FROM CR_MST WHERE ORDER_ID = {0}::int", iOrderId.ToString()));
            int iCrObjId = System.Convert.ToInt32(TestSession.Scalar("SELECT CR_OBJ_ID FROM CR_OBJECTS WHERE CR_ID = {0}::int", iCrId.ToString()));
            CR Users(params CRObjectResource[] aoUsers) => new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = iCrId }, cRObjects = new System.Collections.Generic.List<CRObject> { new CRObject { cRObjectDetails = new CRObjectDetails { OPERATION_ID = 3, CR_OBJ_ID = iCrObjId, OBJECT_ID = iPart, OBJECT_TYPE = (int)CEnumerator.Objects.PART }, cRObjectResources = new System.Collections.Generic.List<CRObjectResource>(aoUsers) } } };
            Assert.True(oChange.UpdateCR(Users(new CRObjectResource { OPERATION_ID = 0, SEQUENCE = "1", USER_ID = 66681 }, new CRObjectResource { OPERATION_ID = 0, SEQUENCE = "2", USER_ID = 66682 })) == ReturnCode.Success, string.Join(" | ", System.Linq.Enumerable.Select(oBaton.Messages, m => m.Message)));
            Assert.True(oChange.UpdateCR(Users(new CRObjectResource { OPERATION_ID = 2, USER_ID = 66681 })) == ReturnCode.Success, string.Join(" | ", System.Linq.Enumerable.Select(oBaton.Messages, m => m.Message)));
            Wrench_DataContract.Utilities.DataResponse oResponse = new Wrench_DataContract.Utilities.DataResponse();
            Assert.Equal(ReturnCode.Success, oChange.GetCRDetails(TestSession.Request(null, ("CR_ID", (long)iCrId), ("CR_PROPERTIES", new System.Collections.Generic.List<int> { 5 })), ref oResponse));
            Assert.Equal("66682", TestSession.Field(System.Linq.Enumerable.Single(oResponse.DataList["CR_OBJECT_RESOURCES"]), "USER_ID").ToString());
        }
    }
}
