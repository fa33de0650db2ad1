/*
 * Runs CJointMeasurementSheet from creation to approval on a project built by CostTests.Budgeted.
 * The project gets a BOQ specialisation with two components committed through CCost at 10 each,
 * and sheets measure against those committed lines. Every object shares one CBaton, whose messages
 * serve both as failure text and as the check for refusals. Rights are granted on the project's
 * GENEALOGY node with GrantOnNode just before the steps that need them, and some refusals are
 * shown first without the right. Stored state is checked through the sheet read methods and
 * through direct SQL with the TestSession helpers imported statically.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.BillOfQuantity;
using Wrench_DataContract.Cost;
using Wrench_DataContract.JointMeasurementSheet;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Joint measurement sheets: CJointMeasurementSheet behind the licence check, on a session from TestSession.Open.</summary>
    public class JointMeasurementSheetTests
    {
        /// <summary>
        /// Joins the text of each message on the baton; it serves as failure text and as the string
        /// searched for an expected refusal.
        /// </summary>
        private static string Said(CBaton oBaton)
        {
            return string.Join(" | ", oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>
        /// On a project with a budget (CostTests.Budgeted), a specialisation with its BOQ (ManageOrderSpecialisation), two
        /// components of it (ManageBOQ) and a commitment on them (CreateCommitment), two sheets measuring the committed lines are recorded (ManageJMS) and listed (GetJMSList); a sheet
        /// measuring more than is committed is refused. One is submitted (SubmitJMS) and read back (GetJMSDetails, GetJMSSummary),
        /// the other edited and removed; each with the right on the project's node, refused without it.
        /// </summary>
        [Fact]
        public void SheetsOnACommitmentAreRecordedAndListedAndAnOvermeasureIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoBudget) = CostTests.Budgeted(45000);
            // The project's node is ORDER_MASTER.GENO_KEY, and every right in this test is granted
            // on it.
            int iNode = Convert.ToInt32(Scalar("SELECT GENO_KEY FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iOrderId.ToString()));
            GrantOnNode(oBaton, iNode, "ADMIN", (int)CEnumerator.Project.Security.nCreateBOQ, (int)CEnumerator.Project.Security.isJMSCreate);

            // Specialised returns the order specialisation id; the BOQ built for it is looked up
            // in BOQ_HDR.
            int iBOQId = Convert.ToInt32(Scalar("SELECT BOQ_ID FROM BOQ_HDR WHERE ORDER_SPECIALISATION_ID = {0}::int", BillOfQuantityTests.Specialised(oBaton, iOrderId, 45000).ToString()));
            int[] aiItems = BillOfQuantityTests.Components(oBaton, iBOQId, 2);

            CCost oCost = new CCost(ref oBaton);
            // Each of the two items is committed at quantity 10 and rate 100. That 10 per line is
            // what the sheets below measure against.
            Commitment oCommitment = new Commitment { PROCESS_ID = 1, CATEGORY_ID = 2, BUDGET_LINEITEM_ID = aoBudget[0].BUDGET_LINEITEM_ID, COMMITMENT_REF_NO = Unique("CM59"), COMMITMENT_DESCRIPTION = "Measured works", COMMITMENT_TYPE = 1, COMMITMENT_DATE = new DateTime(2026, 2, 2), PAYMENT_DAYS = 30, TOTAL_AMOUNT = "3000", CURRENCY_ID = 1,
                CommitmentBOQ = aiItems.Select(i => new CommitmentBOQ { OPERATION_ID = (int)CEnumerator.Cost.CommitmentOperation.NEW, BOQ_ITEM_ID = i, QUANTITY = "10", RATE = "100" }).ToList() };
            Assert.True(oCost.CreateCommitment(oCommitment) == ReturnCode.Success, Said(oBaton));
            // The items are read back through GetBOQItemHierarchy, marked as committed (status 2) by CreateCommitment.
            DataResponse oItems = new DataResponse();
            Assert.True(new CBillOfQuantity(ref oBaton).GetBOQItemHierarchy(Request(sToken, ("BOQ_ITEM_ID", aiItems.ToList())), ref oItems) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(new[] { 2, 2 }, oItems.DataList["BOQ_ITEMS"].Select(r => Convert.ToInt32(Field(r, "BOQ_ITEM_STATUS"))));
            int[] aiLines = Query("SELECT COMMITMENT_BOQ_ID FROM COST_COMMITMENT_BOQ WHERE COMMITMENT_ID = {0}::int ORDER BY BOQ_ITEM_ID", oCommitment.COMMITMENT_ID.ToString()).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])).ToArray();

            CJointMeasurementSheet oSheets = new CJointMeasurementSheet(ref oBaton);
            // Two sheets, one measuring 4 and one measuring 5 on each of the two committed lines.
            JMS[] aoSheets = new[] { 4m, 5m }.Select(d => new JMS
            {
                jmsDetails = new JmsDetails { OPERATION_ID = (int)CEnumerator.Operation.ADD, ORDER_ID = iOrderId, COMMITMENT_ID = oCommitment.COMMITMENT_ID, JMS_REF_NO = Unique("JMS"), JMS_DESCRIPTION = "Measured " + d },
                jmsItems = aiLines.Select((l, i) => new JMSItems { OPERATION_ID = (int)CEnumerator.Operation.ADD, COMMITMENT_BOQ_ID = l, ITEM_SLNO = i + 1, WORK_DESCRIPTION = "Line " + (i + 1), SUBMITTED_QTY = d }).ToList(),
            }).ToArray();
            foreach (JMS oSheet in aoSheets)
            {
                Assert.True(oSheets.ManageJMS(oSheet) == ReturnCode.Success, Said(oBaton));
            }
            DataResponse oList = new DataResponse();
            Assert.True(oSheets.GetJMSList(Request(sToken, ("ORDER_ID", (long)iOrderId)), ref oList) == ReturnCode.Success, Said(oBaton));
            // The list comes back ordered by reference number, so the expected values are sorted
            // the same way.
            Assert.Equal(aoSheets.Select(s => s.jmsDetails.JMS_REF_NO).OrderBy(s => s), oList.DataList["JMS_LIST"].Select(r => Field(r, "JMS_REF_NO").ToString()));
            // Each sheet's listed quantity is the sum of its two lines: 4 + 4 = 8 and 5 + 5 = 10.
            Assert.Equal(new[] { 8m, 10m }, oList.DataList["JMS_LIST"].Select(r => Convert.ToDecimal(Field(r, "SUBMITTED_QTY"))).OrderBy(d => d));
            // Each sheet is new (status 0) and its creation is in the sheets' operation log.
            Assert.Equal(new[] { 0, 0 }, oList.DataList["JMS_LIST"].Select(r => Convert.ToInt32(Field(r, "JMS_STATUS"))));
            Assert.Equal(aoSheets.Select(o => (int)o.jmsDetails.JMS_ID).OrderBy(i => i), Query("SELECT JMS_ID FROM JMS_OPERATION_LOG WHERE JMS_ID IN ({0}::int, {1}::int) AND OPERATION_TYPE = {2}::int ORDER BY JMS_ID", aoSheets[0].jmsDetails.JMS_ID.ToString(), aoSheets[1].jmsDetails.JMS_ID.ToString(), ((int)CEnumerator.AuditActions.Insert).ToString()).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])));

            // 4 and 5 are measured on each line of 10: a third sheet of 2 more is more than is committed.
            oBaton.Messages.Clear();
            JMS oOver = new JMS { jmsDetails = new JmsDetails { OPERATION_ID = (int)CEnumerator.Operation.ADD, ORDER_ID = iOrderId, COMMITMENT_ID = oCommitment.COMMITMENT_ID, JMS_REF_NO = Unique("JMS"), JMS_DESCRIPTION = "Too much" },
                jmsItems = new List<JMSItems> { new JMSItems { OPERATION_ID = (int)CEnumerator.Operation.ADD, COMMITMENT_BOQ_ID = aiLines[0], ITEM_SLNO = 1, WORK_DESCRIPTION = "Line 1", SUBMITTED_QTY = 2 } } };
            Assert.NotEqual(ReturnCode.Success, oSheets.ManageJMS(oOver));
            // The refused sheet gets no JMS_ID.
            Assert.Null(oOver.jmsDetails.JMS_ID);
            Assert.Contains("The measured quantity is more than the committed quantity left (1).", Said(oBaton));

            // The first sheet is submitted (SubmitJMS asks the approver's right on the project's node), read back, and approved.
            oBaton.Messages.Clear();
            // No approve right has been granted yet, so the submit is refused.
            Assert.NotEqual(ReturnCode.Success, oSheets.SubmitJMS(new JMS { jmsDetails = new JmsDetails { JMS_ID = aoSheets[0].jmsDetails.JMS_ID } }));
            Assert.Contains("You do not have this right on the project.", Said(oBaton));
            GrantOnNode(oBaton, iNode, "ADMIN", (int)CEnumerator.Project.Security.ApproveJointMeasurementSheet, (int)CEnumerator.Project.Security.ViewJointMeasurementSheet);
            // Nor is a sheet of a project of status 1 (not approved).
            string sStatus = Scalar("SELECT coalesce(ORDER_STATUS, 0) FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iOrderId.ToString()).ToString();
            Query("UPDATE ORDER_MASTER SET ORDER_STATUS = 1 WHERE ORDER_ID = {0}::int RETURNING ORDER_ID", iOrderId.ToString());
            Assert.NotEqual(ReturnCode.Success, oSheets.SubmitJMS(new JMS { jmsDetails = new JmsDetails { JMS_ID = aoSheets[0].jmsDetails.JMS_ID } }));
            Assert.Contains("The joint measurement sheet cannot be submitted: the project is not approved", Said(oBaton));
            Query("UPDATE ORDER_MASTER SET ORDER_STATUS = {1}::int WHERE ORDER_ID = {0}::int RETURNING ORDER_ID", iOrderId.ToString(), sStatus);
            // With the right granted and the status restored, the submit succeeds.
            Assert.True(oSheets.SubmitJMS(new JMS { jmsDetails = new JmsDetails { JMS_ID = aoSheets[0].jmsDetails.JMS_ID } }) == ReturnCode.Success, Said(oBaton));
            DataResponse oDetails = new DataResponse();
            Assert.True(oSheets.GetJMSDetails(Request(sToken, ("JMS_ID", (long)aoSheets[0].jmsDetails.JMS_ID)), ref oDetails) == ReturnCode.Success, Said(oBaton));
            // A submitted sheet reads status 1.
            Assert.Equal(1, Convert.ToInt32(Field(Assert.Single(oDetails.DataList["JMS_DETAILS"]), "JMS_STATUS")));
            DataResponse oSummary = new DataResponse();
            Assert.True(oSheets.GetJMSSummary(Request(sToken, ("JMS_ID", (long)aoSheets[0].jmsDetails.JMS_ID)), ref oSummary) == ReturnCode.Success, Said(oBaton));
            // The BOQ summary holds this sheet's own quantity of 4 on each item.
            Assert.Equal(new[] { "I1:4", "I2:4" }, oSummary.DataList["JMS_BOQ_SUMMARY"].Select(r => Field(r, "BOQ_ITEM_CODE") + ":" + Convert.ToDecimal(Field(r, "SUBMITTED_QTY")).ToString("0")));
            // The commitment summary shows 9 on each line: 4 from this sheet plus 5 from the
            // other.
            Assert.Equal(new[] { 9m, 9m }, oSummary.DataList["JMS_COMMITMENT_SUMMARY"].Select(r => Convert.ToDecimal(Field(r, "SUBMITTED_QTY"))));
            // The details of an unknown sheet are refused with their message.
            oBaton.Messages.Clear();
            // -69960 stands for a sheet that does not exist.
            Assert.NotEqual(ReturnCode.Success, oSheets.GetJMSDetails(Request(sToken, ("JMS_ID", -69960L)), ref oDetails));
            Assert.Contains("The joint measurement sheet could not be read: ", Said(oBaton));
            // The second sheet's first line is edited (ManageJMS, the edit right CAN_EDIT_JMS) and read back.
            GrantOnNode(oBaton, iNode, "ADMIN", (int)CEnumerator.Project.Security.EditJointMeasurementSheet, (int)CEnumerator.Project.Security.ViewJointMeasurementSheet);
            Assert.True(oSheets.GetJMSDetails(Request(sToken, ("JMS_ID", (long)aoSheets[1].jmsDetails.JMS_ID)), ref oDetails) == ReturnCode.Success, Said(oBaton));
            // The key of the second sheet's first item is needed to edit that item.
            int iLine = Convert.ToInt32(Field(oDetails.DataList["JMS_ITEMS"][0], "JMS_ITEM_ID"));
            JMS oEdit = new JMS { jmsDetails = new JmsDetails { OPERATION_ID = (int)CEnumerator.Operation.EDIT, JMS_ID = aoSheets[1].jmsDetails.JMS_ID, ORDER_ID = iOrderId, COMMITMENT_ID = oCommitment.COMMITMENT_ID, JMS_REF_NO = aoSheets[1].jmsDetails.JMS_REF_NO, JMS_DESCRIPTION = "Remeasured" },
                jmsItems = new List<JMSItems> { new JMSItems { OPERATION_ID = (int)CEnumerator.Operation.EDIT, JMS_ITEM_ID = iLine, COMMITMENT_BOQ_ID = aiLines[0], ITEM_SLNO = 1, WORK_DESCRIPTION = "Line 1, remeasured", SUBMITTED_QTY = 3 } },
                // A stored file is attached (a file attachment, object type FILES, as ValidateManageJMS checks it).
                jmsAttachments = new List<JmsAttachment> { new JmsAttachment { OPERATION_ID = (int)CEnumerator.Operation.ADD, OBJECT_TYPE = (int)CEnumerator.Objects.FILES, OBJECT_ID = Convert.ToInt32(Scalar("INSERT INTO FILE_INDEX (FILE_ID, ORIGINAL_F_NAME) VALUES (45000, 'sketch.pdf') ON CONFLICT DO NOTHING RETURNING FILE_ID") ?? 45000), DESCRIPTION = "Sketch" } } };
            Assert.True(oSheets.ManageJMS(oEdit) == ReturnCode.Success, Said(oBaton));
            Assert.True(oSheets.GetJMSDetails(Request(sToken, ("JMS_ID", (long)aoSheets[1].jmsDetails.JMS_ID)), ref oDetails) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(new[] { "Line 1, remeasured:3", "Line 2:5" }, oDetails.DataList["JMS_ITEMS"].Select(r => Field(r, "WORK_DESCRIPTION") + ":" + Convert.ToDecimal(Field(r, "SUBMITTED_QTY")).ToString("0")));
            Assert.Equal("45000 Sketch", Field(Assert.Single(oDetails.DataList["JMS_ATTACHMENTS"]), "OBJECT_ID") + " " + Field(oDetails.DataList["JMS_ATTACHMENTS"][0], "ATTACHMENT_DESCRIPTION"));
            // A file to upload that is not there is refused.
            oEdit.jmsItems = null;
            oEdit.jmsAttachments = new List<JmsAttachment> { new JmsAttachment { OPERATION_ID = (int)CEnumerator.Operation.ADD, OBJECT_TYPE = (int)CEnumerator.Objects.FILES, FILE_NAME = "gone.pdf", FILE_URL = "/nonexistent/gone.pdf", DESCRIPTION = "Gone" } };
            Assert.NotEqual(ReturnCode.Success, oSheets.ManageJMS(oEdit));
            Assert.Contains("The attached file could not be stored", Said(oBaton));
            oBaton.Messages.Clear();
            // It is then removed (CAN_DELETE_JMS): the list keeps the first.
            GrantOnNode(oBaton, iNode, "ADMIN", (int)CEnumerator.Project.Security.DeleteJointMeasurementSheet, (int)CEnumerator.Project.Security.View);
            // A delete needs only the sheet key and the order id.
            Assert.True(oSheets.ManageJMS(new JMS { jmsDetails = new JmsDetails { OPERATION_ID = (int)CEnumerator.Operation.DELETE, JMS_ID = aoSheets[1].jmsDetails.JMS_ID, ORDER_ID = iOrderId } }) == ReturnCode.Success, Said(oBaton));
            Assert.True(oSheets.GetJMSList(Request(sToken, ("ORDER_ID", (long)iOrderId)), ref oList) == ReturnCode.Success, Said(oBaton));
            // Only the first sheet remains in the list.
            Assert.Equal(aoSheets[0].jmsDetails.JMS_REF_NO, Field(Assert.Single(oList.DataList["JMS_LIST"]), "JMS_REF_NO").ToString());
            // A sheet whose items carry no approved quantity is not approved.
            Assert.NotEqual(ReturnCode.Success, oSheets.ApproveJMS(new JMS { jmsDetails = new JmsDetails { JMS_ID = aoSheets[0].jmsDetails.JMS_ID } }));
            Assert.Contains("A measured item has no approved quantity.", Said(oBaton));
            // The approver's quantities go on the submitted (posted) sheet: its edit asks isUnPost, the approve right; then it is approved.
            Assert.True(oSheets.GetJMSDetails(Request(sToken, ("JMS_ID", (long)aoSheets[0].jmsDetails.JMS_ID)), ref oDetails) == ReturnCode.Success, Said(oBaton));
            // The approved quantity of 3 is set on each line of the submitted sheet, with the
            // submitted 4 kept.
            Assert.True(oSheets.ManageJMS(new JMS { jmsDetails = new JmsDetails { OPERATION_ID = (int)CEnumerator.Operation.EDIT, JMS_ID = aoSheets[0].jmsDetails.JMS_ID, ORDER_ID = iOrderId, COMMITMENT_ID = oCommitment.COMMITMENT_ID, JMS_REF_NO = aoSheets[0].jmsDetails.JMS_REF_NO, JMS_DESCRIPTION = "Measured 4" },
                jmsItems = oDetails.DataList["JMS_ITEMS"].Select((r, i) => new JMSItems { OPERATION_ID = (int)CEnumerator.Operation.EDIT, JMS_ITEM_ID = Convert.ToInt32(Field(r, "JMS_ITEM_ID")), COMMITMENT_BOQ_ID = aiLines[i], ITEM_SLNO = i + 1, SUBMITTED_QTY = 4, APPROVED_QTY = 3 }).ToList() }) == ReturnCode.Success, Said(oBaton));
            Assert.True(oSheets.ApproveJMS(new JMS { jmsDetails = new JmsDetails { JMS_ID = aoSheets[0].jmsDetails.JMS_ID } }) == ReturnCode.Success, Said(oBaton));
            // Approval writes one payment-term row per line at 3 approved × rate 100 = 300, and
            // records the baton's user as APPROVED_BY.
            Assert.Equal("300,300 " + oBaton.iUserId, string.Join(",", Query("SELECT CERT_VOWD_AMOUNT FROM COST_COMMITMENT_PAYMENT_TERMS WHERE JMS_ID = {0}::int", aoSheets[0].jmsDetails.JMS_ID.ToString()).Rows.Cast<DataRow>().Select(r => Convert.ToDecimal(r[0]).ToString("0"))) + " " + Scalar("SELECT APPROVED_BY FROM JMS_HDR WHERE JMS_ID = {0}::int", aoSheets[0].jmsDetails.JMS_ID.ToString()));
        }
    }
}
