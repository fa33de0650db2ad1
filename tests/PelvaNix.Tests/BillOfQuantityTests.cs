using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.BillOfQuantity;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Bills of quantities: CBillOfQuantity behind the licence check, on a session from TestSession.Open.</summary>
    public class BillOfQuantityTests
    {
        /// <summary>
        /// A BOQ is created (CreateBOQ, as ManageOrderSpecialisation runs it) for each of two specialisations of a project
        /// and read back through GetBOQList; a second BOQ for the same specialisation is refused.
        /// </summary>
        [Fact]
        public void BOQsOfAProjectAreCreatedAndReadBackAndASecondForOneSpecialisationIsRefused()
        {
            (CBaton oBaton, int iOrderId, int[] aiSpec) = ProjectWithSpecialisations(37000);
            CBillOfQuantity oBOQ = new CBillOfQuantity(ref oBaton);
            int[] aiBOQ = Query("SELECT BOQ_ID FROM BOQ_HDR WHERE ORDER_ID = {0}::int ORDER BY BOQ_ID", iOrderId.ToString()).Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r[0])).ToArray();
            Assert.Equal(2, aiBOQ.Length);

            // Each BOQ is given a grouping (ManageBOQ) and read back through GetBOQList (ViewBOQ, and GetBOQItemDetails' oBOQ_VIEW:
            // the View right of the object type).
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.BillOfQuantity, "ADMIN", (int)CEnumerator.Masters.Security.Create, (int)CEnumerator.Masters.Security.VIEW);
            for (int i = 0; i < aiBOQ.Length; i++)
            {
                Assert.True(oBOQ.ManageBOQ(new BOQItem { PROCESS_ID = 1, boqItemDetails = new BOQItemBoqItemDetails { OPERATION_ID = 0, BOQ_ID = aiBOQ[i], BOQ_ITEM_TYPE = (int)CEnumerator.BOQItem.Grouping, BOQ_ITEM_CODE = "G" + i, BOQ_ITEM_DESCRIPTION = "Works " + i } }) == ReturnCode.Success, TenderTests.Said(oBaton));
            }
            for (int i = 0; i < aiBOQ.Length; i++)
            {
                oBaton.Messages.Clear();
                DataResponse oList = oBOQ.GetBOQList(Request(null, ("BOQ_ID", (long)aiBOQ[i]), ("IS_TOTAL_COUNT_REQUIRED", 1L)));
                Assert.True(oBaton.Messages.Count == 0, TenderTests.Said(oBaton));
                Assert.Equal("G" + i, Field(Assert.Single(oList.DataList["BOQ_ITEM_DETAILS"]), "BOQ_ITEM_CODE").ToString());
                Assert.Equal(1L, Convert.ToInt64(Field(Assert.Single(oList.DataList["TOTAL_COUNT"]), "TOTAL_COUNT")));
            }
            // GetOrderBOQItemList reads the items of the project's BOQs under the specialisation right of each (the project's
            // consultant admin, MANAGE_BOQ, which ADMIN holds on the project's node).
            oBaton.Messages.Clear();
            DataResponse oOrderItems = oBOQ.GetOrderBOQItemList(Request(null, ("ORDER_ID", (long)iOrderId)));
            Assert.True(oBaton.Messages.Count == 0, TenderTests.Said(oBaton));
            Assert.Equal(new[] { "G0", "G1" }, oOrderItems.DataList["BOQ_ITEM_DETAILS"].Select(r => Field(r, "BOQ_ITEM_CODE").ToString()).OrderBy(c => c));
            // Given the BOQ alone, GetBOQItemDetails finds its items itself.
            DataResponse oDetails = new DataResponse();
            Assert.True(oBOQ.GetBOQItemDetails(Request(null, ("BOQ_ID", (long)aiBOQ[1])), ref oDetails) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal("G1", Field(Assert.Single(oDetails.DataList["BOQ_ITEM_DETAILS"]), "BOQ_ITEM_CODE").ToString());

            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oBOQ.CreateBOQ(new BOQHdr { PROCESS_ID = 1, ORDER_ID = iOrderId, ORDER_SPECIALISATION_ID = aiSpec[0] }));
            Assert.Contains("already", string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            oBaton.Messages.Clear();
            oBOQ.GetBOQList(null);
            Assert.Contains("missing its input", TenderTests.Said(oBaton));
        }

        /// <summary>GetBOQList reads a BOQ's items a page at a time (ROW_COUNT, PAGE_NUMBER).</summary>
        [Fact]
        public void BOQItemsAreReadBackAPageAtATime()
        {
            (CBaton oBaton, int iOrderId, int[] aiSpec) = ProjectWithSpecialisations(37050);
            CBillOfQuantity oBOQ = new CBillOfQuantity(ref oBaton);
            int iBOQ = Convert.ToInt32(Scalar("SELECT BOQ_ID FROM BOQ_HDR WHERE ORDER_SPECIALISATION_ID = {0}::int", aiSpec[0].ToString()));
            Components(oBaton, iBOQ, 3);
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.BillOfQuantity, "ADMIN", (int)CEnumerator.Masters.Security.VIEW);
            oBaton.Messages.Clear();
            DataResponse oPage = oBOQ.GetBOQList(Request(null, ("BOQ_ID", (long)iBOQ), ("ROW_COUNT", 2L), ("PAGE_NUMBER", 2L)));
            Assert.True(oBaton.Messages.Count == 0, TenderTests.Said(oBaton));
            Assert.Equal("I3", Field(Assert.Single(oPage.DataList["BOQ_ITEM_DETAILS"]), "BOQ_ITEM_CODE").ToString());
        }

        /// <summary>
        /// RemoveBOQ removes a BOQ that has no items and leaves the project's other BOQ; the removed (now unknown) BOQ
        /// and a BOQ with items are refused.
        /// </summary>
        [Fact]
        public void ABOQWithoutItemsIsRemovedAndAnUnknownOrFilledOneIsRefused()
        {
            (CBaton oBaton, int iOrderId, int[] aiSpec) = ProjectWithSpecialisations(67060);
            CBillOfQuantity oBOQ = new CBillOfQuantity(ref oBaton);
            int[] aiBOQ = Query("SELECT BOQ_ID FROM BOQ_HDR WHERE ORDER_ID = {0}::int ORDER BY BOQ_ID", iOrderId.ToString()).Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r[0])).ToArray();
            Components(oBaton, aiBOQ[1], 1);

            Assert.True(oBOQ.RemoveBOQ(new BOQHdr { PROCESS_ID = 1, BOQ_ID = aiBOQ[0] }) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal(new[] { aiBOQ[1] }, Query("SELECT BOQ_ID FROM BOQ_HDR WHERE ORDER_ID = {0}::int", iOrderId.ToString()).Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r[0])));

            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oBOQ.RemoveBOQ(new BOQHdr { PROCESS_ID = 1, BOQ_ID = aiBOQ[0] }));
            Assert.Contains("does not exist", TenderTests.Said(oBaton));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oBOQ.RemoveBOQ(new BOQHdr { PROCESS_ID = 1, BOQ_ID = aiBOQ[1] }));
            Assert.Contains("has items", TenderTests.Said(oBaton));
        }

        /// <summary>
        /// ReviseBOQ revises a BOQ twice (its specialisation right: the project's consultant admin, MANAGE_BOQ) and
        /// GetBOQRevisionList reads both revisions back; RemoveBOQRevision removes the first, which is no longer listed. A revision
        /// of a BOQ that does not exist, a revision number already given and a revision that does not exist are refused.
        /// </summary>
        [Fact]
        public void ABOQIsRevisedAndARevisionRemovedAndUnknownOnesAreRefused()
        {
            (CBaton oBaton, int iOrderId, int[] aiSpec) = ProjectWithSpecialisations(67061);
            CBillOfQuantity oBOQ = new CBillOfQuantity(ref oBaton);
            int iBOQ = Convert.ToInt32(Scalar("SELECT BOQ_ID FROM BOQ_HDR WHERE ORDER_SPECIALISATION_ID = {0}::int", aiSpec[0].ToString()));
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.BillOfQuantity, "ADMIN", (int)CEnumerator.Masters.Security.Create, (int)CEnumerator.Masters.Security.VIEW);
            Assert.True(oBOQ.ManageBOQ(new BOQItem { PROCESS_ID = 1, boqItemDetails = new BOQItemBoqItemDetails { OPERATION_ID = 0, BOQ_ID = iBOQ, BOQ_ITEM_TYPE = (int)CEnumerator.BOQItem.Grouping, BOQ_ITEM_CODE = "G1", BOQ_ITEM_DESCRIPTION = "Works" } }) == ReturnCode.Success, TenderTests.Said(oBaton));

            string[] asRevision = { Unique("R58"), Unique("R58") };
            foreach (string sRevision in asRevision)
            {
                Assert.True(oBOQ.ReviseBOQ(new BOQRevision { BOQ_ID = iBOQ, REVISION_NUMBER = sRevision, REVISION_DESCRIPTION = "Revision " + sRevision }) == ReturnCode.Success, TenderTests.Said(oBaton));
            }
            Func<DataResponse> fRevisions = () => oBOQ.GetBOQRevisionList(Request(null, ("BOQ_ID", (long)iBOQ)));
            List<List<BaseDataType>> oRevisions = fRevisions().DataList["BOQ_REV_LIST"];
            Assert.True(oBaton.Messages.Count == 0, TenderTests.Said(oBaton));
            Assert.Equal(asRevision, oRevisions.Select(r => Field(r, "REV_NUMBER").ToString()));

            Assert.True(oBOQ.RemoveBOQRevision(new BOQRevision { BOQ_REV_ID = Convert.ToInt32(Field(oRevisions[0], "BOQ_REV_ID")) }) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal(new[] { asRevision[1] }, fRevisions().DataList["BOQ_REV_LIST"].Select(r => Field(r, "REV_NUMBER").ToString()));

            Assert.NotEqual(ReturnCode.Success, oBOQ.ReviseBOQ(new BOQRevision { BOQ_ID = iBOQ, REVISION_NUMBER = asRevision[1] }));
            Assert.Contains("already", TenderTests.Said(oBaton));
            // A project member who is not its consultant admin revises the BOQ once ManageOrderSpecialisation makes him a resource
            // of its specialisation with CAN_EDIT_BOQ (the order level right, CSecurity.CheckTenderObjectSecurity); before, he is refused.
            CBaton oMember = SecurityTests.SignedInAs(67063, out string sMember, 67063);
            Assert.True(new CProjects(ref oBaton).ManageResource(ProjectTests.ResourcesInput(new CProjects(ref oBaton), iOrderId, new[] { sMember })) == ReturnCode.Success, TenderTests.Said(oBaton));
            Func<ReturnCode> fMemberRevises = () => new CBillOfQuantity(ref oMember).ReviseBOQ(new BOQRevision { BOQ_ID = iBOQ, REVISION_NUMBER = Unique("R58") });
            Assert.NotEqual(ReturnCode.Success, fMemberRevises());
            Assert.Contains("You do not have the project specialisation right", TenderTests.Said(oMember));
            Assert.True(new CProjects(ref oBaton).ManageOrderSpecialisation(new Wrench_DataContract.Projects.Specialisation { PROCESS_ID = 1, specialisationDetails = new Wrench_DataContract.Projects.SpecialisationDetails { OPERATION_ID = 1, ORDER_SPECIALISATION_ID = aiSpec[0] },
                specialisationResources = new List<Wrench_DataContract.Projects.SpecialisationResource> { new Wrench_DataContract.Projects.SpecialisationResource { OPERATION_ID = 0, USER_ID = 67063, CAN_EDIT_BOQ = 1 } } }) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.True(fMemberRevises() == ReturnCode.Success, TenderTests.Said(oMember));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oBOQ.ReviseBOQ(new BOQRevision { BOQ_ID = int.MaxValue, REVISION_NUMBER = Unique("R58") }));
            Assert.Contains("does not exist", TenderTests.Said(oBaton));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oBOQ.RemoveBOQRevision(new BOQRevision { BOQ_REV_ID = int.MaxValue }));
            Assert.Contains("does not exist", TenderTests.Said(oBaton));
        }

        /// <summary>
        /// ManageBOQ adds a grouping to a BOQ (the Create right of the bill of quantities object type, which it asks as
        /// Insert); BulkImportBOQ adds a grouping and one below it that names its parent by the parent's PROCESS_ID (an item's
        /// OPERATION_ID 0 is an add; its progress is kept on the bulk operation given, and it refuses no request); GetBOQItemHierarchy reads them back; a second grouping with a code its level holds is refused.
        /// An edit (OPERATION_ID 1) needs the Edit right of the object type (asked as Update), is logged and read back. A component
        /// is edited, moved and deleted; a zero rate is refused.
        /// </summary>
        [Fact]
        public void BOQItemsAreAddedByManageBOQAndBulkImportAndADuplicateCodeIsRefused()
        {
            (CBaton oBaton, int iOrderId, int[] aiSpec) = ProjectWithSpecialisations(67900);
            CBillOfQuantity oBOQ = new CBillOfQuantity(ref oBaton);
            int iBOQ = Convert.ToInt32(Scalar("SELECT BOQ_ID FROM BOQ_HDR WHERE ORDER_SPECIALISATION_ID = {0}::int", aiSpec[0].ToString()));
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.BillOfQuantity, "ADMIN", (int)CEnumerator.Masters.Security.Create);
            Func<int, string, int?, BOQItem> fGroup = (iProcess, sCode, iParent) => new BOQItem { PROCESS_ID = iProcess, boqItemDetails = new BOQItemBoqItemDetails { OPERATION_ID = 0, BOQ_ID = iBOQ,
                BOQ_ITEM_TYPE = (int)CEnumerator.BOQItem.Grouping, BOQ_PARENT_ITEM_ID = iParent, BOQ_ITEM_CODE = sCode, BOQ_ITEM_DESCRIPTION = "Works " + sCode } };

            BOQItem oFirst = fGroup(1, "G1", null);
            Assert.True(oBOQ.ManageBOQ(oFirst) == ReturnCode.Success, TenderTests.Said(oBaton));
            List<BOQItem> oImport = new List<BOQItem> { fGroup(11, "G2", null), fGroup(12, "G21", 11) };
            // Given a bulk operation, BulkImportBOQ records its progress there; without a request it is refused with its text.
            int iBulk = -1;
            Assert.True(new CUtility(ref oBaton).GetBulkOperationIdentifier(CEnumerator.Objects.BillOfQuantity, 1, ref iBulk) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal(2, oBOQ.BulkImportBOQ(new BOQItemRequest { BULK_OPERATION_ID = iBulk, boqItem = oImport }).ObjectInfo.Count);
            Assert.Equal("2,2," + (int)CEnumerator.BulkOperation.ProcessStatus.Sucess, string.Join(",", Query("SELECT TOTAL_COUNT, PROCESS_COUNT, PROCESS_STATUS FROM BULK_OPERATIONS WHERE BULK_OPERATION_ID = {0}::int", iBulk.ToString()).Rows[0].ItemArray));
            Assert.Null(oBOQ.BulkImportBOQ(null));
            Assert.Contains("The bulk import of BOQ items is missing its input.", TenderTests.Said(oBaton));
            DataResponse oItems = new DataResponse();
            Assert.True(oBOQ.GetBOQItemHierarchy(Request(null, ("BOQ_ITEM_ID", new List<int> { oFirst.boqItemDetails.BOQ_ITEM_ID.Value, oImport[0].boqItemDetails.BOQ_ITEM_ID.Value })), ref oItems) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal(new[] { "G1/0/", "G2/0/", "G21/1/" + oImport[0].boqItemDetails.BOQ_ITEM_ID }, oItems.DataList["BOQ_ITEMS"].Select(r => Field(r, "BOQ_ITEM_CODE") + "/" + Field(r, "LEVEL") + "/" + Field(r, "BOQ_PARENT_ITEM_ID")));
            // Asked without an item, the hierarchy is refused with its message.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oBOQ.GetBOQItemHierarchy(Request(null, ("BOQ_ID", (long)iBOQ)), ref oItems));
            Assert.Contains("missing its input", TenderTests.Said(oBaton));

            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oBOQ.ManageBOQ(fGroup(2, "G1", null)));
            Assert.Contains("already", TenderTests.Said(oBaton));
            // A grouping without a description is refused with ValidateManageBOQ's message.
            oBaton.Messages.Clear();
            BOQItem oUnnamed = fGroup(4, "G9", null);
            oUnnamed.boqItemDetails.BOQ_ITEM_DESCRIPTION = "";
            Assert.NotEqual(ReturnCode.Success, oBOQ.ManageBOQ(oUnnamed));
            Assert.Contains("The BOQ item needs a description.", TenderTests.Said(oBaton));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oBOQ.ManageBOQ(null));
            Assert.Contains("missing its input", TenderTests.Said(oBaton));
            Assert.Equal(3, Query("SELECT BOQ_ITEM_ID FROM BOQ_ITEM_DTL WHERE BOQ_ID = {0}::int", iBOQ.ToString()).Rows.Count);

            // An edit (OPERATION_ID 1) asks Update, the Edit right of the object type: refused without it, then saved, logged and read back.
            BOQItem oEdit = new BOQItem { PROCESS_ID = 3, boqItemDetails = new BOQItemBoqItemDetails { OPERATION_ID = 1, BOQ_ITEM_ID = oFirst.boqItemDetails.BOQ_ITEM_ID, BOQ_ITEM_DESCRIPTION = "Works G1, revised" } };
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oBOQ.ManageBOQ(oEdit));
            Assert.Contains("You have not been given", TenderTests.Said(oBaton));
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.BillOfQuantity, "ADMIN", (int)CEnumerator.Masters.Security.Edit);
            oBaton.Messages.Clear();
            Assert.True(oBOQ.ManageBOQ(oEdit) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal("", TenderTests.Said(oBaton));
            oItems = new DataResponse();
            Assert.True(oBOQ.GetBOQItemHierarchy(Request(null, ("BOQ_ITEM_ID", new List<int> { oFirst.boqItemDetails.BOQ_ITEM_ID.Value })), ref oItems) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal("Works G1, revised", Field(Assert.Single(oItems.DataList["BOQ_ITEMS"]), "BOQ_ITEM_DESCRIPTION").ToString());
            Assert.EndsWith("to Works G1, revised", Scalar("SELECT LOG_DESCRIPTION FROM BOQ_OPERATION_LOG WHERE BOQ_ITEM_ID = {0}::int AND OPERATION_TYPE = 1", oFirst.boqItemDetails.BOQ_ITEM_ID.ToString()).ToString());
            // ReOrderBOQItems puts the items to delete (OPERATION_ID 2) first, the deepest level first, then the others.
            Func<BOQItem, int, BOQItem> fOp = (o, iOp) => new BOQItem { boqItemDetails = new BOQItemBoqItemDetails { OPERATION_ID = iOp, BOQ_ID = iBOQ, BOQ_ITEM_ID = o.boqItemDetails.BOQ_ITEM_ID } };
            List<BOQItem> oOrdered = oBOQ.ReOrderBOQItems(new List<BOQItem> { fOp(oFirst, 1), fOp(oImport[0], 2), fOp(oImport[1], 2) });
            Assert.Equal(new[] { oImport[1], oImport[0], oFirst }.Select(o => o.boqItemDetails.BOQ_ITEM_ID), oOrdered.Select(o => o.boqItemDetails.BOQ_ITEM_ID));
            // A move (an edit naming another parent): G21 goes from G2 to G1 and is read back there; G1 cannot go under G21, which is below it.
            int iG1 = oFirst.boqItemDetails.BOQ_ITEM_ID.Value, iG2 = oImport[0].boqItemDetails.BOQ_ITEM_ID.Value, iG21 = oImport[1].boqItemDetails.BOQ_ITEM_ID.Value;
            Func<int, int, int, BOQItem> fMove = (iProcess, iItem, iParent) => new BOQItem { PROCESS_ID = iProcess, boqItemDetails = new BOQItemBoqItemDetails { OPERATION_ID = 1, BOQ_ITEM_ID = iItem, BOQ_PARENT_ITEM_ID = iParent } };
            Assert.True(oBOQ.ManageBOQ(fMove(6, iG21, iG1)) == ReturnCode.Success, TenderTests.Said(oBaton));
            oItems = new DataResponse();
            Assert.True(oBOQ.GetBOQItemHierarchy(Request(null, ("BOQ_ITEM_ID", new List<int> { iG1, iG2 })), ref oItems) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal(new[] { "G1/0/", "G2/0/", "G21/1/" + iG1 }, oItems.DataList["BOQ_ITEMS"].Select(r => Field(r, "BOQ_ITEM_CODE") + "/" + Field(r, "LEVEL") + "/" + Field(r, "BOQ_PARENT_ITEM_ID")));
            Assert.NotEqual(ReturnCode.Success, oBOQ.ManageBOQ(fMove(7, iG1, iG21)));
            Assert.Contains("cannot be moved under this grouping", TenderTests.Said(oBaton));
            // A delete (OPERATION_ID 2, the Delete right): G1, with G21 below it, is refused; G21 and G2 go, and GetBOQList (the View right) reads G1 alone.
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.BillOfQuantity, "ADMIN", (int)CEnumerator.Masters.Security.Delete, (int)CEnumerator.Masters.Security.VIEW);
            Func<int, int, BOQItem> fDelete = (iProcess, iItem) => new BOQItem { PROCESS_ID = iProcess, boqItemDetails = new BOQItemBoqItemDetails { OPERATION_ID = 2, BOQ_ITEM_ID = iItem } };
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oBOQ.ManageBOQ(fDelete(8, iG1)));
            Assert.Contains("has items below it", TenderTests.Said(oBaton));
            oBaton.Messages.Clear();
            Assert.True(oBOQ.ManageBOQ(fDelete(9, iG21)) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.True(oBOQ.ManageBOQ(fDelete(10, iG2)) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal(new[] { "G1" }, oBOQ.GetBOQList(Request(null, ("BOQ_ID", (long)iBOQ))).DataList["BOQ_ITEM_DETAILS"].Select(r => Field(r, "BOQ_ITEM_CODE").ToString()));
            // A quantity component (ManageBOQ) with 40 of its 50 allocated to a task (the task's budgeted quantity, WBS_DETAILS naming
            // the item: test data of the planning jobs) cannot be given a quantity below 40 (BOQQuantity #3).
            int iComponent = Components(oBaton, iBOQ, 1)[0];
            Query("INSERT INTO WBS_DETAILS (TASK_ID, WBS_ID, TASK_NAME, BOQ_ITEM_ID, BUDGETED_QUANTITY) SELECT greatest(coalesce(max(TASK_ID), 0) + 1, 67900), 67900, 'Pour', {0}::int, 40 FROM WBS_DETAILS RETURNING TASK_ID", iComponent.ToString());
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oBOQ.ManageBOQ(new BOQItem { PROCESS_ID = 5, boqItemDetails = new BOQItemBoqItemDetails { OPERATION_ID = 1, BOQ_ITEM_ID = iComponent, IS_RATE_ONLY = 0, QTY = 35 } }));
            Assert.Contains("The quantity cannot be less than the quantity already allocated.", TenderTests.Said(oBaton));
            // The component's quantity, rate and description are edited and GetBOQList reads them back with its amount; a zero rate is
            // refused; it moves under G1 and, nothing holding it, is deleted (a committed one is refused: CostTests).
            Func<int, decimal?, decimal?, int?, BOQItem> fEdit = (iProcess, dQty, dRate, iParent) => new BOQItem { PROCESS_ID = iProcess, boqItemDetails = new BOQItemBoqItemDetails { OPERATION_ID = 1,
                BOQ_ITEM_ID = iComponent, QTY = dQty, RATE = dRate, BOQ_PARENT_ITEM_ID = iParent, BOQ_ITEM_DESCRIPTION = dQty == null ? null : "Item 1, revised" } };
            oBaton.Messages.Clear();
            Assert.True(oBOQ.ManageBOQ(fEdit(11, 45, 120, null)) == ReturnCode.Success, TenderTests.Said(oBaton));
            Func<string[], string> fRead = asFields => string.Join("/", asFields.Select(f => Field(oBOQ.GetBOQList(Request(null, ("BOQ_ID", (long)iBOQ))).DataList["BOQ_ITEM_DETAILS"].Single(r => Field(r, "BOQ_ITEM_CODE").ToString() == "I1"), f)).Select(o => o is decimal d ? d.ToString("0.##") : o.ToString()));
            Assert.Equal("45/120/5400/Item 1, revised", fRead(new[] { "QTY", "RATE", "TOTAL_AMOUNT", "BOQ_ITEM_DESCRIPTION" }));
            Assert.NotEqual(ReturnCode.Success, oBOQ.ManageBOQ(fEdit(12, null, 0, null)));
            Assert.Contains("A component needs an estimated rate above zero.", TenderTests.Said(oBaton));
            oBaton.Messages.Clear();
            Assert.True(oBOQ.ManageBOQ(fEdit(13, null, null, iG1)) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal(iG1 + "/1/45", fRead(new[] { "BOQ_PARENT_ITEM_ID", "LEVEL", "QTY" }));
            Assert.True(oBOQ.ManageBOQ(fDelete(14, iComponent)) == ReturnCode.Success, TenderTests.Said(oBaton));
            Assert.Equal(new[] { "G1" }, oBOQ.GetBOQList(Request(null, ("BOQ_ID", (long)iBOQ))).DataList["BOQ_ITEM_DETAILS"].Select(r => Field(r, "BOQ_ITEM_CODE").ToString()));
        }

        /// <summary>ReOrderBOQItems given no item to delete gives the items back in their order.</summary>
        [Fact]
        public void BOQItemsWithNoneToDeleteKeepTheirOrder()
        {
            (CBaton oBaton, int iOrderId, int[] aiSpec) = ProjectWithSpecialisations(67950);
            int iBOQ = Convert.ToInt32(Scalar("SELECT BOQ_ID FROM BOQ_HDR WHERE ORDER_SPECIALISATION_ID = {0}::int", aiSpec[0].ToString()));
            int[] aiItems = Components(oBaton, iBOQ, 2);
            oBaton.Messages.Clear();
            List<BOQItem> oOrdered = new CBillOfQuantity(ref oBaton).ReOrderBOQItems(aiItems.AsEnumerable().Reverse().Select(i => new BOQItem { boqItemDetails = new BOQItemBoqItemDetails { OPERATION_ID = 1, BOQ_ID = iBOQ, BOQ_ITEM_ID = i } }).ToList());
            Assert.True(oBaton.Messages.Count == 0, TenderTests.Said(oBaton));
            Assert.Equal(aiItems.AsEnumerable().Reverse(), oOrdered.Select(o => o.boqItemDetails.BOQ_ITEM_ID.Value));
        }

        /// <summary>A project on login iLoginId's genealogy node, where ADMIN holds the project right CreateBOQ, with two specialisations and their BOQs.</summary>
        private static (CBaton, int, int[]) ProjectWithSpecialisations(int iLoginId)
        {
            string sToken = Open(iLoginId);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            int iNode = ProjectTests.ProjectNode(iLoginId, oBaton);
            // CreateBOQ and RemoveBOQ check the project right CreateBOQ: ADMIN is given it on the project's genealogy node.
            GrantOnNode(oBaton, iNode, "ADMIN", (int)CEnumerator.Project.Security.nCreateBOQ);
            int iOrderId = ProjectTests.CreatedProject(oBaton, iNode, Unique("P58"));
            return (oBaton, iOrderId, new[] { 0, 1 }.Select(i => Specialised(oBaton, iOrderId, iLoginId + i)).ToArray());
        }

        /// <summary>
        /// Specialisation iSpecialisation (a master row: no entry writes specialisations) put on project iOrderId by ManageOrderSpecialisation,
        /// which creates its BOQ through CreateBOQ (the project right CreateBOQ); the order specialisation's id.
        /// </summary>
        internal static int Specialised(CBaton oBaton, int iOrderId, int iSpecialisation, List<Wrench_DataContract.Projects.SpecialisationResource> oResources = null)
        {
            Query("INSERT INTO SPECIALISATION_MASTER (SPECIALISATION_ID, SPECIALISATION_NAME) VALUES ({0}::int, 'Works') ON CONFLICT DO NOTHING RETURNING SPECIALISATION_ID", iSpecialisation.ToString());
            // ManageOrderSpecialisation asks the edit right on the object type Order (the project object type, master level).
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.PROJECT, "ADMIN", (int)CEnumerator.Masters.Security.EDIT);
            Wrench_DataContract.Projects.Specialisation oAdded = new Wrench_DataContract.Projects.Specialisation { PROCESS_ID = 1, specialisationResources = oResources,
                specialisationDetails = new Wrench_DataContract.Projects.SpecialisationDetails { OPERATION_ID = 0, ORDER_ID = iOrderId, SPECIALISATION_ID = iSpecialisation } };
            Assert.True(new CProjects(ref oBaton).ManageOrderSpecialisation(oAdded) == ReturnCode.Success, TenderTests.Said(oBaton));
            return oAdded.specialisationDetails.ORDER_SPECIALISATION_ID.Value;
        }

        /// <summary>
        /// Components (ManageBOQ, OPERATION_ID 0, the Create right of the BOQ object type) of quantity 50 at rate 100 on BOQ iBOQ, coded
        /// I1, I2, ...: in a unit added through the master engine (master 56), of a BOQ type and currency (master rows: no entry writes them).
        /// </summary>
        internal static int[] Components(CBaton oBaton, int iBOQ, int iCount)
        {
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.BillOfQuantity, "ADMIN", (int)CEnumerator.Masters.Security.Create);
            Query("INSERT INTO BOQ_TYPE_MASTER (BOQ_TYPE_ID, BOQ_TYPE_NAME) VALUES (1, 'Measured') ON CONFLICT DO NOTHING RETURNING BOQ_TYPE_ID");
            Query("INSERT INTO CURRENCY_MASTER (CURRENCY_ID, CURRENCY_CODE, DESCRIPTION) VALUES (1, 'EUR', 'Euro') ON CONFLICT DO NOTHING RETURNING CURRENCY_ID");
            int iUnit = ProjectTests.AddedMaster(oBaton, 56, ("UOM_CODE", Unique("M3")), ("UOM", "Cubic metre"));
            return Enumerable.Range(1, iCount).Select(i =>
            {
                BOQItem oItem = new BOQItem { PROCESS_ID = i, boqItemDetails = new BOQItemBoqItemDetails { OPERATION_ID = 0, BOQ_ID = iBOQ, BOQ_ITEM_TYPE = (int)CEnumerator.BOQItem.Component,
                    BOQ_ITEM_CODE = "I" + i, BOQ_ITEM_DESCRIPTION = "Item " + i, BOQ_TYPE_ID = 1, UOM_ID = iUnit, CURRENCY_ID = 1, IS_RATE_ONLY = 0, QTY = 50, RATE = 100 } };
                Assert.True(new CBillOfQuantity(ref oBaton).ManageBOQ(oItem) == ReturnCode.Success, TenderTests.Said(oBaton));
                return oItem.boqItemDetails.BOQ_ITEM_ID.Value;
            }).ToArray();
        }
    }
}
