/*
 * Runs CCertificateOfPayment through the certificate life cycle on a baton from
 * ProjectTests.SignedIn. Rights are granted on the project node, and the rows the class looks up
 * are inserted with raw SQL through TestSession.Query: commitment, currency, invoices, commitment
 * lines and the file index. Each change goes through CreateCOP, UpdateCOP or a status call and is
 * then read back through GetCOPDetails, GetCOPList or GetCOPOperationLog. Seeded rows use fixed
 * ids with ON CONFLICT DO NOTHING, so an insert does not fail when the row already exists.
 * Messages gather on the shared baton, and the ids, statuses and lines set by one call are what
 * later calls change.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.CertificateOfPayment;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Certificates of payment (business class on a baton after ManageLogin).</summary>
    public class CertificateOfPaymentTests
    {
        /// <summary>
        /// Two certificates created on a commitment of a project made as ProjectTests makes one (ADMIN given the
        /// certificate rights on the project's node and the view right on the project type) are listed (GetCOPList) and read
        /// back (GetCOPDetails); a draft is updated and its operation log read (GetCOPOperationLog); an approved one is no
        /// longer changed; one on an unknown project is refused.
        /// </summary>
        [Fact]
        public void CertificatesAreCreatedOnAProjectAndReadBack()
        {
            // SignedIn and ProjectNode take 42000, the same number that the seeded commitment,
            // invoice, file and line rows below use as their ids.
            CBaton oBaton = ProjectTests.SignedIn(42000);
            int iNode = ProjectTests.ProjectNode(42000, oBaton);
            // These node rights cover every certificate call this test makes, from create to
            // removal; the second test grants only the first three.
            TestSession.GrantOnNode(oBaton, iNode, "ADMIN", (int)CEnumerator.Project.Security.CreateCertificateOfPayment, (int)CEnumerator.Project.Security.CertificateOfPaymentView, (int)CEnumerator.Project.Security.CertificateOfPaymentWrite, (int)CEnumerator.Project.Security.CertificateOfPaymentApprove, (int)CEnumerator.Project.Security.SubmitCertificateOfPayment, (int)CEnumerator.Project.Security.CertifyCertificateOfPayment, (int)CEnumerator.Project.Security.DeleteCertificateOfPayment);
            int iOrder = ProjectTests.CreatedProject(oBaton, iNode, TestSession.Unique("P60"));
            // {0}::int is filled with the new order id, tying commitment 42000 to this project;
            // each CreateCOP below names this COMMITMENT_ID.
            TestSession.Query("INSERT INTO COST_COMMITMENT (COMMITMENT_ID, ORDER_ID, COMMITMENT_REF_NO) VALUES (42000, {0}::int, 'CM-42000') ON CONFLICT DO NOTHING RETURNING COMMITMENT_ID", iOrder.ToString());
            // Currency 1 is the CURRENCY_ID every certificate here is created with.
            TestSession.Query("INSERT INTO CURRENCY_MASTER (CURRENCY_ID, CURRENCY_CODE, DESCRIPTION) VALUES (1, 'EUR', 'Euro') ON CONFLICT DO NOTHING RETURNING CURRENCY_ID");

            // One CCertificateOfPayment on the baton serves every call; return codes and baton
            // messages are how it reports refusals.
            CCertificateOfPayment oCOPs = new CCertificateOfPayment(ref oBaton);
            List<int> oIds = new List<int>();
            // The three claims become oIds[0], oIds[1] and oIds[2]. Later steps certify the first,
            // approve the second, and reject and then remove the third.
            foreach (decimal dClaimed in new[] { 1250.5m, 800m, 50m })
            {
                COP oCOP = new COP { copDetails = new COPDetails { ORDER_ID = iOrder, COMMITMENT_ID = 42000, COP_REF_NO = TestSession.Unique("COP"), CURRENCY_ID = 1, CLAIMED_AMOUNT = dClaimed } };
                Assert.True(oCOPs.CreateCOP(oCOP) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
                // CreateCOP writes the new COP_ID back into copDetails on success.
                oIds.Add(oCOP.copDetails.COP_ID.Value);
            }

            // The project right to view its certificates is a right on the project object type (master level, item 490).
            TestSession.GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.PROJECT, "ADMIN", (int)CEnumerator.Masters.Security.VIEW);
            DataResponse oList = new DataResponse();
            // GetCOPList fills a ref DataResponse and reports through its return code; the amounts
            // are sorted in the test, so the returned order is not checked.
            Assert.True(oCOPs.GetCOPList(TestSession.Request(null, ("ORDER_ID", (long)iOrder)), ref oList) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(new[] { 50m, 800m, 1250.5m }, oList.DataList["COP_LIST"].Select(r => System.Convert.ToDecimal(TestSession.Field(r, "CLAIMED_AMOUNT"))).OrderBy(d => d));
            // A request without ORDER_ID is refused, and its message is matched by its start only.
            Assert.NotEqual(ReturnCode.Success, oCOPs.GetCOPList(TestSession.Request(null), ref oList));
            Assert.Contains(oBaton.Messages, m => m.Message.StartsWith("The certificates of payment cannot be listed"));
            // Reads one certificate through GetCOPDetails, asserts exactly one COP_DETAILS row and
            // returns one field of it; used below for amounts, reference numbers, status and
            // remarks.
            object Detail(int iCopId, string sField)
            {
                DataResponse oDetails = new DataResponse();
                Assert.True(oCOPs.GetCOPDetails(TestSession.Request(null, ("COP_ID", (long)iCopId)), ref oDetails) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
                return TestSession.Field(Assert.Single(oDetails.DataList["COP_DETAILS"]), sField);
            }
            Assert.Equal(1250.5m, System.Convert.ToDecimal(Detail(oIds[0], "CLAIMED_AMOUNT")));

            // A draft is updated and read back; the create and the update are in its operation log.
            COP oChange = new COP { copDetails = new COPDetails { COP_ID = oIds[0], ORDER_ID = iOrder, CLAIMED_AMOUNT = 1300m, CERTIFICATION_AMOUNT = 1200m } };
            // The draft's claim goes from 1250.5 to 1300 and it gets a certification amount of
            // 1200; 1300 is also what the final list shows for it.
            Assert.True(oCOPs.UpdateCOP(oChange) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(1300m, System.Convert.ToDecimal(Detail(oIds[0], "CLAIMED_AMOUNT")));
            // An update giving the same attachment twice is refused with its message (ValidateManageCOP).
            oBaton.Messages.Clear();
            // The same instance goes into the list twice, so both entries carry the same object id
            // and type. It never carries an attachment id, so its later update and delete name the
            // attachment only by OBJECT_ID and OBJECT_TYPE.
            CopAttachment oTwice = new CopAttachment { OPERATION_ID = (int)CEnumerator.OperationType.Create, OBJECT_ID = 42000, OBJECT_TYPE = (int)CEnumerator.ObjectType.IntegratedFile, DESCRIPTION = "Measurement" };
            Assert.NotEqual(ReturnCode.Success, oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[0], ORDER_ID = iOrder }, copAttachments = new List<CopAttachment> { oTwice, oTwice } }));
            Assert.Contains(oBaton.Messages, m => m.Message == "An attachment is given more than once.");
            // So is one giving another certificate's reference number (ValidateUpdateCOP).
            Assert.NotEqual(ReturnCode.Success, oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[0], ORDER_ID = iOrder, COP_REF_NO = Detail(oIds[1], "COP_REF_NO").ToString() } }));
            // The reference number was read from oIds[1] through Detail and given to oIds[0]; the
            // messages were not cleared after the attachment refusal, so both are on the baton
            // here.
            Assert.Contains(oBaton.Messages, m => m.Message == "Another certificate of payment already has this reference number.");
            DataResponse oLog = new DataResponse();
            Assert.True(oCOPs.GetCOPOperationLog(TestSession.Request(null, ("COP_ID", (long)oIds[0])), ref oLog) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Only the create (1) and the one successful update (2) are logged; the two refused
            // updates above left no entries.
            Assert.Equal(new[] { 1, 2 }, oLog.DataList["COP_OPERATION_LOG"].Select(r => System.Convert.ToInt32(TestSession.Field(r, "OPERATION_TYPE"))));
            // Given once, the stored file (an integrated file, checked in FILE_INDEX) is attached and read back.
            oBaton.Messages.Clear();
            // The FILE_INDEX row for file 42000 is inserted only now, after the duplicate case was
            // refused.
            TestSession.Query("INSERT INTO FILE_INDEX (FILE_ID, ORIGINAL_F_NAME) VALUES (42000, 'measurement.pdf') ON CONFLICT DO NOTHING RETURNING FILE_ID");
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[0], ORDER_ID = iOrder }, copAttachments = new List<CopAttachment> { oTwice } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataResponse oAttached = new DataResponse();
            Assert.True(oCOPs.GetCOPDetails(TestSession.Request(null, ("COP_ID", (long)oIds[0])), ref oAttached) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // One attachment is read back, its object id 42000 and description joined into one
            // string.
            Assert.Equal("42000 Measurement", TestSession.Field(Assert.Single(oAttached.DataList["COP_ATTACHMENTS"]), "OBJECT_ID") + " " + TestSession.Field(oAttached.DataList["COP_ATTACHMENTS"][0], "ATTACHMENT_DESCRIPTION"));
            // Its description is changed, then it is removed.
            oTwice.OPERATION_ID = (int)CEnumerator.OperationType.Update;
            // The same instance is sent again with OPERATION_ID switched, first to Update with a
            // new description, then to Delete.
            oTwice.DESCRIPTION = "Measurement B";
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[0], ORDER_ID = iOrder }, copAttachments = new List<CopAttachment> { oTwice } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The description is read straight from COP_ATTACHMENTS rather than through
            // GetCOPDetails.
            Assert.Equal("Measurement B", TestSession.Scalar("SELECT ATTACHMENT_DESCRIPTION FROM COP_ATTACHMENTS WHERE COP_ID = {0}::int", oIds[0].ToString()));
            oTwice.OPERATION_ID = (int)CEnumerator.OperationType.Delete;
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[0], ORDER_ID = iOrder }, copAttachments = new List<CopAttachment> { oTwice } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oCOPs.GetCOPDetails(TestSession.Request(null, ("COP_ID", (long)oIds[0])), ref oAttached) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Empty(oAttached.DataList["COP_ATTACHMENTS"]);
            // A JOC invoice of its commitment is certified by the draft (COP_OBJECTS), read back, its amount changed, and removed;
            // an amount beyond the invoice is refused.
            TestSession.Query("INSERT INTO COST_COMMITMENT_INVOICE_REGISTER (INVOICE_ID, INVOICE_REF_NO, COMMITMENT_ID, INVOICE_AMOUNT) VALUES (42000, 'INV-42000', 42000, 1000) ON CONFLICT DO NOTHING RETURNING INVOICE_ID");
            // Invoice 42000 of commitment 42000 is for 1000, so the first 1100 is refused, then
            // 300 is created and raised to 400 by an Update, both within 1000.
            CopObject oJOC = new CopObject { OPERATION_ID = (int)CEnumerator.OperationType.Create, OBJECT_ID = 42000, OBJECT_TYPE = (int)CEnumerator.ObjectType.JOC, CERTIFYING_AMOUNT = 1100m };
            Assert.NotEqual(ReturnCode.Success, oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[0], ORDER_ID = iOrder }, copObjects = new List<CopObject> { oJOC } }));
            Assert.Contains(oBaton.Messages, m => m.Message == "The certifying amount goes beyond the invoice amount.");
            oBaton.Messages.Clear();
            oJOC.CERTIFYING_AMOUNT = 300m;
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[0], ORDER_ID = iOrder }, copObjects = new List<CopObject> { oJOC } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            oJOC.OPERATION_ID = (int)CEnumerator.OperationType.Update;
            oJOC.CERTIFYING_AMOUNT = 400m;
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[0], ORDER_ID = iOrder }, copObjects = new List<CopObject> { oJOC } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oCOPs.GetCOPDetails(TestSession.Request(null, ("COP_ID", (long)oIds[0])), ref oAttached) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Single: the Update changed the one stored job order rather than adding a second.
            Assert.Equal(400m, System.Convert.ToDecimal(TestSession.Field(Assert.Single(oAttached.DataList["COP_OBJECTS"]), "CERTIFYING_AMOUNT")));
            oJOC.OPERATION_ID = (int)CEnumerator.OperationType.Delete;
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[0], ORDER_ID = iOrder }, copObjects = new List<CopObject> { oJOC } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oCOPs.GetCOPDetails(TestSession.Request(null, ("COP_ID", (long)oIds[0])), ref oAttached) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // With the job order deleted, oIds[0] has none left when it is submitted.
            Assert.Empty(oAttached.DataList["COP_OBJECTS"]);

            // The draft, given its certification amount, is submitted and then certified (SubmitCertificateOfPayment and
            // CertifyCertificateOfPayment on the node); GetCOPDetails reads it back submitted, then certified.
            oBaton.Messages.Clear();
            // Any code but Failure passes; the status read back must be Submitted.
            Assert.True(oCOPs.SubmitCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[0], ORDER_ID = iOrder } }) != ReturnCode.Failure, string.Join(" | ", oBaton.Messages));
            Assert.Equal((int)CEnumerator.CertificateOfPayment.Status.Submitted, System.Convert.ToInt32(Detail(oIds[0], "COP_STATUS")));
            oBaton.Messages.Clear();
            // The certify must leave no messages on the baton, including any from the status read
            // through Detail, which runs before the count is checked.
            Assert.True(oCOPs.CertifyCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[0], ORDER_ID = iOrder } }) != ReturnCode.Failure, string.Join(" | ", oBaton.Messages));
            int iCertified = System.Convert.ToInt32(Detail(oIds[0], "COP_STATUS"));
            Assert.True(oBaton.Messages.Count == 0, string.Join(" | ", oBaton.Messages));
            // Certified is compared through CEnumerator.COPStatus, a different enum from the one
            // the Submitted and Approved checks use.
            Assert.Equal((int)CEnumerator.COPStatus.Certified, iCertified);

            // The second certificate is approved (CertificateOfPaymentApprove on the node) and read back as approved.
            Assert.True(oCOPs.ApproveCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[1], ORDER_ID = iOrder } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // oIds[1] was approved straight from draft, with no submit before it.
            Assert.Equal((int)CEnumerator.CertificateOfPayment.Status.Approved, System.Convert.ToInt32(Detail(oIds[1], "COP_STATUS")));
            // An approved certificate is no longer a draft: its update is refused.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[1], ORDER_ID = iOrder, CLAIMED_AMOUNT = 900m } }));
            // The message was cleared just before, so only this update's refusal can match.
            Assert.Contains(oBaton.Messages, m => m.Message == "Only a draft or a rejected certificate of payment can be changed.");
            // The third, given its certification amount and submitted, is rejected with remarks (RejectCOP asks the certifier's right) and read
            // back rejected; the rejected certificate is removed (DeleteCertificateOfPayment on the node, which RemoveCOP asks as
            // ManageCertificateOfPayment) and leaves the list; the approved one is not removed.
            // Its submit is refused while its stored job orders certify more than its certification amount (ValidateManageCOP's submit check).
            oJOC.OPERATION_ID = (int)CEnumerator.OperationType.Create;
            oJOC.CERTIFYING_AMOUNT = 100m;
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[2], ORDER_ID = iOrder, CERTIFICATION_AMOUNT = 500m }, copObjects = new List<CopObject> { oJOC } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Lowering the certification amount to 40 is accepted although the stored job order
            // certifies 100; only the submit that follows compares 100 with 40 and fails.
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[2], ORDER_ID = iOrder, CERTIFICATION_AMOUNT = 40m } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(ReturnCode.Failure, oCOPs.SubmitCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[2], ORDER_ID = iOrder } }));
            Assert.Contains(oBaton.Messages, m => m.Message == "The certifying amounts of the job orders go beyond the certification amount.");
            oJOC.OPERATION_ID = (int)CEnumerator.OperationType.Delete;
            // Deleting the job order leaves none to count when oIds[2] is submitted near the end.
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[2], ORDER_ID = iOrder }, copObjects = new List<CopObject> { oJOC } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // A line of its commitment (100 committed) is certified by it and read back; one going beyond what is left is refused.
            TestSession.Query("INSERT INTO BOQ_ITEM_DTL (BOQ_ITEM_ID, QTY) VALUES (42000, 100) ON CONFLICT DO NOTHING RETURNING BOQ_ITEM_ID");
            TestSession.Query("INSERT INTO COST_COMMITMENT_BOQ (COMMITMENT_BOQ_ID, COMMITMENT_ID, BOQ_ITEM_ID, QUANTITY, RATE) VALUES (42000, 42000, 42000, 100, 5) ON CONFLICT DO NOTHING RETURNING COMMITMENT_BOQ_ID");
            System.Func<decimal, COP> fnLine = dQty => new COP { copDetails = new COPDetails { COP_ID = oIds[2], ORDER_ID = iOrder }, copItems = new List<CopItem> { new CopItem { OPERATION_ID = (int)CEnumerator.OperationType.Create, COMMITMENT_BOQ_ID = 42000, QUANTITY = dQty, OPENING_QUANTITY = 0, ITEM_SLNO = 1 } } };
            // 120 is above the 100 committed; the message carries the committed quantity after the
            // semicolon.
            Assert.NotEqual(ReturnCode.Success, oCOPs.UpdateCOP(fnLine(120m)));
            Assert.Contains(oBaton.Messages, m => m.Message.StartsWith("The quantity goes beyond the committed quantity; 100"));
            oBaton.Messages.Clear();
            // Given a certified date, the opening quantity is checked against what certified certificates certified on the line by that
            // date (#2 with #9's date condition): 20 certified ten days ago refuses an opening quantity of 0.
            TestSession.Query("INSERT INTO COP_HDR (COP_ID, COP_STATUS, CERTIFIED_ON) VALUES (4209998, 6, current_date - 10) RETURNING COP_ID");
            TestSession.Query("INSERT INTO COP_ITEMS (COP_ITEM_ID, COP_ID, COMMITMENT_BOQ_ID, QUANTITY) VALUES (4209998, 4209998, 42000, 20) RETURNING COP_ITEM_ID");
            COP oDated = fnLine(5m);
            // The draft's certified date is two days back, so the inserted certificate's date
            // falls before it; its 20 counts, and an opening quantity of 0 is refused.
            oDated.copDetails.CERTIFIED_ON = System.DateTime.Today.AddDays(-2);
            Assert.NotEqual(ReturnCode.Success, oCOPs.UpdateCOP(oDated));
            Assert.Contains(oBaton.Messages, m => m.Message.StartsWith("The opening quantity is less than the 20"));
            // The item is deleted before its header, and both are gone before the line of 30 is
            // created, so that create sees no earlier certified quantity.
            TestSession.Query("DELETE FROM COP_ITEMS WHERE COP_ID = 4209998 RETURNING COP_ID");
            TestSession.Query("DELETE FROM COP_HDR WHERE COP_ID = 4209998 RETURNING COP_ID");
            oBaton.Messages.Clear();
            // 30 is within the 100 committed.
            Assert.True(oCOPs.UpdateCOP(fnLine(30m)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oCOPs.GetCOPDetails(TestSession.Request(null, ("COP_ID", (long)oIds[2])), ref oAttached) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(30m, System.Convert.ToDecimal(TestSession.Field(Assert.Single(oAttached.DataList["COP_ITEMS"]), "QUANTITY")));
            // The line's quantity is changed, then the line removed and certified again (BizLogic #1003/#2008@CCertificateOfPayment.ManageCOP), read back each time.
            COP oChanged = fnLine(35m);
            // The Update names the stored line by the COP_ITEM_ID just read back and raises it to
            // 35, still within 100.
            oChanged.copItems[0].OPERATION_ID = (int)CEnumerator.OperationType.Update;
            oChanged.copItems[0].COP_ITEM_ID = System.Convert.ToInt32(TestSession.Field(oAttached.DataList["COP_ITEMS"][0], "COP_ITEM_ID"));
            Assert.True(oCOPs.UpdateCOP(oChanged) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oCOPs.GetCOPDetails(TestSession.Request(null, ("COP_ID", (long)oIds[2])), ref oAttached) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(35m, System.Convert.ToDecimal(TestSession.Field(Assert.Single(oAttached.DataList["COP_ITEMS"]), "QUANTITY")));
            // The same request with Delete removes the line; a fresh line of 30 is then created so
            // oIds[2] has a line when it is submitted.
            oChanged.copItems[0].OPERATION_ID = (int)CEnumerator.OperationType.Delete;
            Assert.True(oCOPs.UpdateCOP(oChanged) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oCOPs.GetCOPDetails(TestSession.Request(null, ("COP_ID", (long)oIds[2])), ref oAttached) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Empty(oAttached.DataList["COP_ITEMS"]);
            Assert.True(oCOPs.UpdateCOP(fnLine(30m)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // An other payment item is added, its amount changed (BizLogic #1004@CCertificateOfPayment.ManageCOP) and it is removed (#2009), read back each time.
            CopOtherPaymentItem oOther = new CopOtherPaymentItem { OPERATION_ID = (int)CEnumerator.Operations.Add, PAYMENT_HEAD_ID = 1, AMOUNT = "7" };
            // Reads oIds[2] into oAttached and joins the stored amounts with commas; with no items
            // the join is an empty string, which the last check expects.
            System.Func<object> fnOther = () => { oCOPs.GetCOPDetails(TestSession.Request(null, ("COP_ID", (long)oIds[2])), ref oAttached); return string.Join(",", oAttached.DataList["COP_OTHER_PAYMENT_ITEMS"].Select(r => System.Convert.ToDecimal(TestSession.Field(r, "AMOUNT")))); };
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[2], ORDER_ID = iOrder }, copOtherPaymentItems = new List<CopOtherPaymentItem> { oOther } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(7m, decimal.Parse(fnOther().ToString()));
            // The Update and Delete that follow name the item by the id read back after the add;
            // its operation comes from CEnumerator.Operations and its AMOUNT is a string.
            oOther.COP_OTHER_PAYMENT_ITEM_ID = System.Convert.ToInt32(TestSession.Field(oAttached.DataList["COP_OTHER_PAYMENT_ITEMS"][0], "COP_OTHER_PAYMENT_ITEM_ID"));
            (oOther.OPERATION_ID, oOther.AMOUNT) = ((int)CEnumerator.Operations.Update, "9");
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[2], ORDER_ID = iOrder }, copOtherPaymentItems = new List<CopOtherPaymentItem> { oOther } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(9m, decimal.Parse(fnOther().ToString()));
            oOther.OPERATION_ID = (int)CEnumerator.Operations.Delete;
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[2], ORDER_ID = iOrder }, copOtherPaymentItems = new List<CopOtherPaymentItem> { oOther } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("", fnOther());
            // At submit, oIds[2] holds only the line of 30 and a certification amount of 40, with
            // no job orders.
            Assert.True(oCOPs.SubmitCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[2], ORDER_ID = iOrder } }) != ReturnCode.Failure, string.Join(" | ", oBaton.Messages));
            oBaton.Messages.Clear();
            // The remarks given with the reject are read back unchanged through Detail.
            Assert.True(oCOPs.RejectCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[2], ORDER_ID = iOrder, REJECT_REMARKS = "Quantities not agreed" } }) != ReturnCode.Failure, string.Join(" | ", oBaton.Messages));
            Assert.Equal((int)CEnumerator.CertificateOfPayment.Status.Rejected, System.Convert.ToInt32(Detail(oIds[2], "COP_STATUS")));
            Assert.Equal("Quantities not agreed", Detail(oIds[2], "REJECT_REMARKS").ToString());
            // The rejected certificate is removed; the list then holds 800 for oIds[1] and 1300
            // for oIds[0], and the 50 of oIds[2] is gone.
            Assert.True(oCOPs.RemoveCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[2], ORDER_ID = iOrder } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            oList = new DataResponse();
            Assert.True(oCOPs.GetCOPList(TestSession.Request(null, ("ORDER_ID", (long)iOrder)), ref oList) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(new[] { 800m, 1300m }, oList.DataList["COP_LIST"].Select(r => System.Convert.ToDecimal(TestSession.Field(r, "CLAIMED_AMOUNT"))).OrderBy(d => d));
            oBaton.Messages.Clear();
            // oIds[1] is approved, so its removal is refused.
            Assert.NotEqual(ReturnCode.Success, oCOPs.RemoveCOP(new COP { copDetails = new COPDetails { COP_ID = oIds[1], ORDER_ID = iOrder } }));
            Assert.Contains(oBaton.Messages, m => m.Message == "Only a draft or a rejected certificate of payment can be removed.");

            COP oUnknown = new COP { copDetails = new COPDetails { ORDER_ID = 4209999, COMMITMENT_ID = 42000, COP_REF_NO = TestSession.Unique("COP"), CURRENCY_ID = 1, CLAIMED_AMOUNT = 1m } };
            // The refusal says the project was not found, and COP_ID stays null because nothing
            // was created.
            Assert.NotEqual(ReturnCode.Success, oCOPs.CreateCOP(oUnknown));
            Assert.Null(oUnknown.copDetails.COP_ID);
            Assert.Contains(oBaton.Messages, m => m.Message == "The project of the certificate of payment was not found.");
        }

        /// <summary>
        /// A currency that has no row is refused on create and on update; the operation log is read through a filter;
        /// one update replaces a job order by another within the certification amount; an update giving a line only its
        /// opening quantity keeps the line's quantity.
        /// </summary>
        [Fact]
        public void CertificatesRefuseAnUnknownCurrencyAndTakeFilteredLogsReplacedJobOrdersAndPartialLines()
        {
            CBaton oBaton = ProjectTests.SignedIn(42100);
            int iNode = ProjectTests.ProjectNode(42100, oBaton);
            // Only create, view and write are granted here, and every call this test makes passes
            // with them.
            TestSession.GrantOnNode(oBaton, iNode, "ADMIN", (int)CEnumerator.Project.Security.CreateCertificateOfPayment, (int)CEnumerator.Project.Security.CertificateOfPaymentView, (int)CEnumerator.Project.Security.CertificateOfPaymentWrite);
            int iOrder = ProjectTests.CreatedProject(oBaton, iNode, TestSession.Unique("P60"));
            TestSession.Query("INSERT INTO COST_COMMITMENT (COMMITMENT_ID, ORDER_ID, COMMITMENT_REF_NO) VALUES (42100, {0}::int, 'CM-42100') ON CONFLICT DO NOTHING RETURNING COMMITMENT_ID", iOrder.ToString());
            TestSession.Query("INSERT INTO CURRENCY_MASTER (CURRENCY_ID, CURRENCY_CODE, DESCRIPTION) VALUES (1, 'EUR', 'Euro') ON CONFLICT DO NOTHING RETURNING CURRENCY_ID");
            CCertificateOfPayment oCOPs = new CCertificateOfPayment(ref oBaton);

            // CURRENCY_ID 4219999 is refused with the currency-not-found message; the same object
            // is then created once it names currency 1, inserted above.
            COP oCOP = new COP { copDetails = new COPDetails { ORDER_ID = iOrder, COMMITMENT_ID = 42100, COP_REF_NO = TestSession.Unique("COP"), CURRENCY_ID = 4219999, CLAIMED_AMOUNT = 10m } };
            Assert.NotEqual(ReturnCode.Success, oCOPs.CreateCOP(oCOP));
            Assert.Contains(oBaton.Messages, m => m.Message == "The currency of the certificate of payment was not found.");
            oBaton.Messages.Clear();
            oCOP.copDetails.CURRENCY_ID = 1;
            Assert.True(oCOPs.CreateCOP(oCOP) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            int iCop = oCOP.copDetails.COP_ID.Value;
            // An update naming the unknown currency is refused the same way.
            Assert.NotEqual(ReturnCode.Success, oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = iCop, ORDER_ID = iOrder, CURRENCY_ID = 4219999 } }));
            Assert.Contains(oBaton.Messages, m => m.Message == "The currency of the certificate of payment was not found.");
            oBaton.Messages.Clear();
            // Sets the certification amount of 500 that caps the job orders below; this is the
            // only successful update before the log is read.
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = iCop, ORDER_ID = iOrder, CLAIMED_AMOUNT = 20m, CERTIFICATION_AMOUNT = 500m } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataRequest oUpdates = TestSession.Request(null, ("COP_ID", (long)iCop));
            // The filter keeps rows whose OPERATION_TYPE equals the integer 2: one row from the
            // successful update, with the create (1) filtered out and the refused update not
            // logged.
            oUpdates.filterCriteria = new List<FilterCriteria> { new FilterCriteria { PROPERTY = "OPERATION_TYPE", PROPERTY_VALUE = "2", OPERATOR = (int)CEnumerator.Utilities.Operator.EqualTo, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.INTEGER } };
            DataResponse oLog = new DataResponse();
            Assert.True(oCOPs.GetCOPOperationLog(oUpdates, ref oLog) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(new[] { 2 }, oLog.DataList["COP_OPERATION_LOG"].Select(r => System.Convert.ToInt32(TestSession.Field(r, "OPERATION_TYPE"))));

            // Job order 42100 (300) is replaced by 42101 (400) in one update: 400 alone is within the certification amount of 500.
            TestSession.Query("INSERT INTO COST_COMMITMENT_INVOICE_REGISTER (INVOICE_ID, INVOICE_REF_NO, COMMITMENT_ID, INVOICE_AMOUNT) VALUES (42100, 'INV-42100', 42100, 1000), (42101, 'INV-42101', 42100, 1000) ON CONFLICT DO NOTHING RETURNING INVOICE_ID");
            System.Func<int, int, decimal, CopObject> fnJOC = (iInvoice, iOperation, dAmount) => new CopObject { OPERATION_ID = iOperation, OBJECT_ID = iInvoice, OBJECT_TYPE = (int)CEnumerator.ObjectType.JOC, CERTIFYING_AMOUNT = dAmount };
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = iCop, ORDER_ID = iOrder }, copObjects = new List<CopObject> { fnJOC(42100, (int)CEnumerator.OperationType.Create, 300m) } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Delete and Create go in one request; counting the deleted 300 with the new 400 would
            // make 700, above the 500 cap.
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = iCop, ORDER_ID = iOrder }, copObjects = new List<CopObject> { fnJOC(42100, (int)CEnumerator.OperationType.Delete, 300m), fnJOC(42101, (int)CEnumerator.OperationType.Create, 400m) } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataResponse oDetails = new DataResponse();
            Assert.True(oCOPs.GetCOPDetails(TestSession.Request(null, ("COP_ID", (long)iCop)), ref oDetails) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // "0.##" drops trailing zeros, so 400.00 prints as 400.
            Assert.Equal("42101 400", TestSession.Field(Assert.Single(oDetails.DataList["COP_OBJECTS"]), "OBJECT_ID") + " " + System.Convert.ToDecimal(TestSession.Field(oDetails.DataList["COP_OBJECTS"][0], "CERTIFYING_AMOUNT")).ToString("0.##"));

            // A line of 30 is given an opening quantity of 5 alone: it keeps its quantity and is approved for 35.
            TestSession.Query("INSERT INTO BOQ_ITEM_DTL (BOQ_ITEM_ID, QTY) VALUES (42100, 100) ON CONFLICT DO NOTHING RETURNING BOQ_ITEM_ID");
            TestSession.Query("INSERT INTO COST_COMMITMENT_BOQ (COMMITMENT_BOQ_ID, COMMITMENT_ID, BOQ_ITEM_ID, QUANTITY, RATE) VALUES (42100, 42100, 42100, 100, 5) ON CONFLICT DO NOTHING RETURNING COMMITMENT_BOQ_ID");
            CopItem oLine = new CopItem { OPERATION_ID = (int)CEnumerator.OperationType.Create, COMMITMENT_BOQ_ID = 42100, QUANTITY = 30m, OPENING_QUANTITY = 0, ITEM_SLNO = 1 };
            // The line starts at quantity 30 with opening quantity 0, within the 100 committed.
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = iCop, ORDER_ID = iOrder }, copItems = new List<CopItem> { oLine } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oCOPs.GetCOPDetails(TestSession.Request(null, ("COP_ID", (long)iCop)), ref oDetails) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The Update names the stored line by its COP_ITEM_ID and sets only OPENING_QUANTITY
            // and ITEM_SLNO; QUANTITY is left unset.
            CopItem oOpening = new CopItem { OPERATION_ID = (int)CEnumerator.OperationType.Update, COP_ITEM_ID = System.Convert.ToInt32(TestSession.Field(Assert.Single(oDetails.DataList["COP_ITEMS"]), "COP_ITEM_ID")), OPENING_QUANTITY = 5m, ITEM_SLNO = 1 };
            Assert.True(oCOPs.UpdateCOP(new COP { copDetails = new COPDetails { COP_ID = iCop, ORDER_ID = iOrder }, copItems = new List<CopItem> { oOpening } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oCOPs.GetCOPDetails(TestSession.Request(null, ("COP_ID", (long)iCop)), ref oDetails) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // APPROVED_QTY is 30 + 5 = 35, and QUANTITY stays 30 although the update did not give
            // it.
            Assert.Equal("30/5/35", string.Join("/", new[] { "QUANTITY", "OPENING_QUANTITY", "APPROVED_QTY" }.Select(f => System.Convert.ToDecimal(TestSession.Field(Assert.Single(oDetails.DataList["COP_ITEMS"]), f)).ToString("0.##"))));
        }
    }
}
