/*
 * Drives CCost against a live database, one test per area: commitments, payment terms and their
 * distributions, invoices, change requests, change orders and cash flows. Budgeted prepares each
 * test: it signs in a login, builds a project with two cost codes and two budget line items, and
 * grants ADMIN the cost rights. Every CCost is built on the one CBaton passed by ref. Its Messages
 * pile up across calls, so tests clear them before a refusal whose text they check, and Said turns
 * them into failure text. Creates write generated ids back onto the request objects, and later
 * steps read those ids. Results are checked through CCost's own getters or straight from tables
 * through Scalar and Query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Cost;
using Wrench_DataContract.JointMeasurementSheet;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Commitments, cost change requests and orders, cash flows: CCost behind the licence check.</summary>
    public class CostTests
    {
        /// <summary>A project with two cost codes and a budget line item on each, ADMIN given the cost rights.</summary>
        internal static (CBaton, string, int, BudgetLineItem[]) Budgeted(int iLoginId)
        {
            // The session is opened for the given login id, and ManageLogin validates the token on
            // the baton before any CCost call. The same token builds every later Request of the
            // test.
            string sToken = Open(iLoginId);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            // A fresh project is made on every call. Its order id is the ORDER_ID that each
            // commitment, list and cash-flow request of the test filters on.
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(iLoginId, oBaton), Unique("P50"));
            CostCodeMaster oCivil = new CostCodeMaster { PROCESS_ID = 1, COST_CODE = Unique("CC50"), COST_CODE_DESCRIPTION = "Civil works" };
            CostCodeMaster oSteel = new CostCodeMaster { PROCESS_ID = 2, COST_CODE = Unique("CC50"), COST_CODE_DESCRIPTION = "Steel" };
            // Both cost codes go in one GateWay request. Their COST_CODE_ID values are then read
            // from the same objects, so the create writes the ids back onto them.
            AssertSucceeded(new GateWay.CMaster().CreateCostCode(new CostCodeMasterRequest { Token = sToken, costCodeMasters = new List<CostCodeMaster> { oCivil, oSteel } }));
            // ADMIN gets the create, edit, change request, change order, approve-reject and delete
            // rights on the COST object at master level. EditBudget and Approve are left out, and
            // the tests that need them grant them themselves.
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.COST, "ADMIN", (int)CEnumerator.Masters.Security.Create, (int)CEnumerator.Masters.Security.Edit, (int)CEnumerator.Masters.Security.CreateChangeRequest, (int)CEnumerator.Masters.Security.CreateChangeOrder, (int)CEnumerator.Masters.Security.ApproveRejectChangeOrder, (int)CEnumerator.Masters.Security.Delete);
            CCost oCost = new CCost(ref oBaton);
            // Excavation is 10 at 100 and Rebar is 5 at 200, so each budget line item is worth
            // 1000. Each item sits on its own cost code, and the cost-code cash-flow details later
            // tell them apart.
            BudgetLineItem[] aoItems = new[]
            {
                new BudgetLineItem { PROCESS_ID = 1, ORDER_ID = iOrderId, COST_CODE_ID = oCivil.COST_CODE_ID, BUDGET_LINEITEM_NO = "BLI-1", BUDGET_LINEITEM_DESC = "Excavation", BUDGET_QUANTITY = 10, BUDGET_RATE = 100 },
                new BudgetLineItem { PROCESS_ID = 2, ORDER_ID = iOrderId, COST_CODE_ID = oSteel.COST_CODE_ID, BUDGET_LINEITEM_NO = "BLI-2", BUDGET_LINEITEM_DESC = "Rebar", BUDGET_QUANTITY = 5, BUDGET_RATE = 200 },
            };
            foreach (BudgetLineItem oItem in aoItems)
            {
                // Said is the failure text, so a refused create shows the baton's messages in the
                // test output.
                Assert.True(oCost.CreateBudgetLineItem(oItem) == ReturnCode.Success, Said(oBaton));
            }
            // The baton goes back with the token so callers build new CCost objects on the same
            // signed-in state. The items carry their BUDGET_LINEITEM_ID, written back by
            // CreateBudgetLineItem.
            return (oBaton, sToken, iOrderId, aoItems);
        }

        private static string Said(CBaton oBaton)
        {
            // Joins every message on the baton with " | ". Messages accumulate across calls, so a
            // step whose text is checked clears them first.
            return string.Join(" | ", oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>
        /// A payment term on a budget line item asks BUDGET_EDIT, the EditBudget right (CAN_EDIT_CST_BUDGET): refused
        /// without it; with it the term is written, and a baseline freezes it.
        /// </summary>
        [Fact]
        public void APaymentTermOnABudgetLineItemNeedsTheBudgetEditRight()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoItems) = Budgeted(67628);
            CCost oCost = new CCost(ref oBaton);
            // The right is withdrawn first (another test may hold it), then granted through ManageSecurity.
            Query("UPDATE SECURITY_RIGHTS SET CAN_EDIT_CST_BUDGET = 0 WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0}::int AND LOGIN_NAME = 'ADMIN' RETURNING RELATED_ID", ((int)CEnumerator.Objects.COST).ToString());
            // OBJECT_ID and OBJECT_TYPE COST_BUDGET_LINEITEM point the term at the first budget
            // line item. Its plan of 1000 is the amount read back from the table below.
            PaymentTerm oTerm = new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { OBJECT_ID = aoItems[0].BUDGET_LINEITEM_ID, OBJECT_TYPE = (int)CEnumerator.Objects.COST_BUDGET_LINEITEM, PAYMENT_TERM_DESC = "Budget stage", PAYMENT_PERCENTAGE = 100, CERT_PLAN_START_DATE = new DateTime(2026, 4, 1), CERT_PLAN_FINISH_DATE = new DateTime(2026, 4, 30), CERT_PLAN_AMOUNT = 1000, SPENT_PLAN_DATE = new DateTime(2026, 5, 15) } };
            // Without CAN_EDIT_CST_BUDGET the create fails and leaves a message that mentions the
            // budget.
            Assert.NotEqual(ReturnCode.Success, oCost.CreatePaymentTerms(oTerm));
            Assert.Contains("budget", Said(oBaton));
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.COST, "ADMIN", (int)CEnumerator.Masters.Security.EditBudget);
            // The refusal's message is cleared, so a failure of the retry shows only its own text.
            oBaton.Messages.Clear();
            // The same PaymentTerm object is sent again. After success its PAYMENT_TERM_ID is
            // filled in, and the two reads below use it.
            Assert.True(oCost.CreatePaymentTerms(oTerm) == ReturnCode.Success, Said(oBaton));
            // GetPaymentTerms and GetPaymentTermsDetails read only commitment and vendor-request terms: the row is read here.
            Assert.Equal(1000m, Convert.ToDecimal(Scalar("SELECT CERT_PLAN_AMOUNT FROM COST_COMMITMENT_PAYMENT_TERMS WHERE PAYMENT_TERM_ID = {0}::int AND OBJECT_TYPE = {1}::int AND OBJECT_ID = {2}::int",
                oTerm.paymentTermDetail.PAYMENT_TERM_ID.ToString(), ((int)CEnumerator.Objects.COST_BUDGET_LINEITEM).ToString(), aoItems[0].BUDGET_LINEITEM_ID.ToString())));
            // A baseline of the project freezes the term with its budget line item.
            Assert.True(oCost.CreateBaseline(new CostBaselineDetail { PROCESS_ID = 1, ORDER_ID = iOrderId, BASELINE_NO = "B1" }) == ReturnCode.Success, Said(oBaton));
            // The frozen copy in COST_BASELINE_PAYMENT_TERMS keeps the term's budget line item id.
            // The ?. lets a missing row reach the assert as null instead of throwing.
            Assert.Equal(aoItems[0].BUDGET_LINEITEM_ID.ToString(), Scalar("SELECT BUDGET_LINEITEM_ID FROM COST_BASELINE_PAYMENT_TERMS WHERE PAYMENT_TERM_ID = {0}::int", oTerm.paymentTermDetail.PAYMENT_TERM_ID.ToString())?.ToString());
        }

        /// <summary>
        /// A payment term spread by hand in the default mode (PAYMENT_DISTRIBUTION_MODE 1, its plan and forecast as given):
        /// ManageCommitmentPaymentTermDistribution takes shares that give their plan alone, and a share given again with a forecast on
        /// a new date keeps its plan once. A term keeps its summary flag (IS_SUMMARY) while one of its sub-terms is left.
        /// </summary>
        [Fact]
        public void APaymentTermSpreadByHandKeepsItsPlanOnceAndStaysASummaryWhileSubTermsAreLeft()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoItems) = Budgeted(89501);
            CCost oCost = new CCost(ref oBaton);
            // A commitment of 1000 on the first budget line item. The term below takes 30 percent
            // of it, a plan of 300.
            Commitment oCommitment = new Commitment { PROCESS_ID = 1, CATEGORY_ID = 2, BUDGET_LINEITEM_ID = aoItems[0].BUDGET_LINEITEM_ID, COMMITMENT_REF_NO = Unique("CM"), COMMITMENT_DESCRIPTION = "Spread by hand", COMMITMENT_TYPE = 1, COMMITMENT_DATE = new DateTime(2026, 2, 2), PAYMENT_DAYS = 30, TOTAL_AMOUNT = "1000", CURRENCY_ID = 1 };
            Assert.True(oCost.CreateCommitment(oCommitment) == ReturnCode.Success, Said(oBaton));
            PaymentTerm oTerm = new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { OBJECT_ID = oCommitment.COMMITMENT_ID, OBJECT_TYPE = (int)CEnumerator.Objects.COST_COMMITMENT, PAYMENT_TERM_DESC = "Stages", PAYMENT_PERCENTAGE = 30, CERT_PLAN_START_DATE = new DateTime(2026, 4, 1), CERT_PLAN_FINISH_DATE = new DateTime(2026, 6, 30), CERT_PLAN_AMOUNT = 300 },
                paymentTermDistributionHeader = new PaymentTermDistributionHeader { PAYMENT_DISTRIBUTION_MODE = 1 } };
            // Mode 1 with no PAYMENT_DISTRIBUTION given is the hand-spread default. The term's id
            // is captured right after the create.
            Assert.True(oCost.CreatePaymentTerms(oTerm) == ReturnCode.Success, Said(oBaton));
            int iTerm = oTerm.paymentTermDetail.PAYMENT_TERM_ID.Value;
            // Share builds a sub-term under the 30 percent term, with its plan finishing on the
            // 28th of the given month. With a forecast date, the forecast amount equals the plan
            // amount; without one, both forecast fields stay null.
            PaymentTerm Share(int iProcess, int iMonth, decimal dAmount, DateTime? dForecast = null) => new PaymentTerm { PROCESS_ID = iProcess, paymentTermDetail = new PaymentTermDetail { PARENT_PAYMENT_TERM_ID = iTerm, CERT_PLAN_FINISH_DATE = new DateTime(2026, iMonth, 28), CERT_PLAN_AMOUNT = dAmount, CERT_FORECAST_FINISH_DATE = dForecast, CERT_FORECAST_AMOUNT = dForecast.HasValue ? dAmount : null } };
            // Terms reads every payment term of the commitment, using the CONTRACTS type. Shares
            // keeps rows whose parent id equals the spread term's id. The comparison is on
            // strings, so a null parent on a top-level row never matches.
            List<List<BaseDataType>> Terms() => oCost.GetPaymentTerms(Request(sToken, ("OBJECT_ID", (long)oCommitment.COMMITMENT_ID.Value), ("OBJECT_TYPE", (long)CEnumerator.PaymentTermType.CONTRACTS))).DataList["PAYMENT_TERMS"];
            List<List<BaseDataType>> Shares() => Terms().Where(r => Convert.ToString(Field(r, "PARENT_PAYMENT_TERM_ID")) == iTerm.ToString()).ToList();
            // First pass: two plan-only shares, 100 in April and 200 in May, which add up to the
            // term's 300.
            oCost.ManageCommitmentPaymentTermDistribution(new PaymentTermsRequest { Token = sToken, paymentTerms = new List<PaymentTerm> { Share(1, 4, 100), Share(2, 5, 200) } });
            // SequenceEqual checks the amounts and their order, so the shares come back in the
            // order they were sent.
            Assert.True(new[] { 100m, 200m }.SequenceEqual(Shares().Select(r => Convert.ToDecimal(Field(r, "CERT_PLAN_AMOUNT")))), "shares " + Said(oBaton));
            // Second pass: the same two shares again, the first now with a May forecast. The sums
            // below show the plan counted once, 100 + 200 = 300, not 600. The only forecast is the
            // first share's 100.
            oCost.ManageCommitmentPaymentTermDistribution(new PaymentTermsRequest { Token = sToken, paymentTerms = new List<PaymentTerm> { Share(1, 4, 100, new DateTime(2026, 5, 15)), Share(2, 5, 200) } });
            Assert.Equal(300m, Shares().Sum(r => Convert.ToDecimal(Field(r, "CERT_PLAN_AMOUNT"))));
            Assert.Equal(100m, Shares().Sum(r => Convert.ToDecimal(Field(r, "CERT_FORECAST_AMOUNT"))));

            // RemovePaymentTerms: a term with two sub-terms of its own stays a summary until the last of them is removed.
            PaymentTerm oStages = new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { OBJECT_ID = oCommitment.COMMITMENT_ID, OBJECT_TYPE = (int)CEnumerator.Objects.COST_COMMITMENT, PAYMENT_TERM_DESC = "Works", PAYMENT_PERCENTAGE = 20, CERT_PLAN_START_DATE = new DateTime(2026, 4, 1), CERT_PLAN_FINISH_DATE = new DateTime(2026, 6, 30), CERT_PLAN_AMOUNT = 200 } };
            // A second top-level term of 200 becomes the parent of two sub-terms of 100 each. They
            // are created as ordinary terms with PARENT_PAYMENT_TERM_ID set.
            Assert.True(oCost.CreatePaymentTerms(oStages) == ReturnCode.Success, Said(oBaton));
            int[] aiStages = new[] { 4, 5 }.Select(m => new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { OBJECT_ID = oCommitment.COMMITMENT_ID, OBJECT_TYPE = (int)CEnumerator.Objects.COST_COMMITMENT, PARENT_PAYMENT_TERM_ID = oStages.paymentTermDetail.PAYMENT_TERM_ID, PAYMENT_TERM_DESC = "Works " + m, CERT_PLAN_FINISH_DATE = new DateTime(2026, m, 28), CERT_PLAN_AMOUNT = 100 } })
                .Select(t => { Assert.True(oCost.CreatePaymentTerms(t) == ReturnCode.Success, Said(oBaton)); return t.paymentTermDetail.PAYMENT_TERM_ID.Value; }).ToArray();
            // Each pass reads IS_SUMMARY before removing a sub-term. It reads 1 before the first
            // removal and still 1 before the second, while one sub-term is left. After the loop,
            // with none left, it reads 0.
            foreach (int iStage in aiStages)
            {
                Assert.Equal(1, Convert.ToInt32(Field(Terms().Single(r => Convert.ToInt32(Field(r, "PAYMENT_TERM_ID")) == oStages.paymentTermDetail.PAYMENT_TERM_ID), "IS_SUMMARY")));
                Assert.True(oCost.RemovePaymentTerms(new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { PAYMENT_TERM_ID = iStage } }) == ReturnCode.Success, Said(oBaton));
            }
            Assert.Equal(0, Convert.ToInt32(Field(Terms().Single(r => Convert.ToInt32(Field(r, "PAYMENT_TERM_ID")) == oStages.paymentTermDetail.PAYMENT_TERM_ID), "IS_SUMMARY")));
        }

        /// <summary>
        /// Two commitments on the budget line items of a project are read back through GetCommitmentList and
        /// GetCommitmentDetails; a reference number used twice is refused.
        /// </summary>
        [Fact]
        public void CommitmentsOnBudgetLineItemsAreListedAndADuplicateReferenceIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoItems) = Budgeted(33000);
            CCost oCost = new CCost(ref oBaton);
            // Two vendors go into ORIGIN directly. Each takes the next ORIGIN_ID but never one
            // below 33010, and the returned ids keep their insertion order.
            int[] aiVendors = Enumerable.Range(0, 2).Select(i => Convert.ToInt32(Scalar("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME, ORIGIN) SELECT greatest(coalesce(max(ORIGIN_ID), 0) + 1, 33010), {0}, 1 FROM ORIGIN RETURNING ORIGIN_ID", "Vendor " + i + Unique("V")))).ToArray();
            // Commitment i sits on budget line item i with vendor i and a total of 600 × (i + 1),
            // so 600 on the first and 1200 on the second. The amounts are strings.
            Commitment[] aoCommitments = aoItems.Select((b, i) => new Commitment { PROCESS_ID = i + 1, CATEGORY_ID = 2, BUDGET_LINEITEM_ID = b.BUDGET_LINEITEM_ID, COMMITMENT_REF_NO = Unique("CM"), COMMITMENT_DESCRIPTION = "Work order " + i, COMMITMENT_TYPE = 1, COMMITMENT_DATE = new DateTime(2026, 2, 2), PAYMENT_DAYS = 30, TOTAL_AMOUNT = (600 * (i + 1)).ToString(), CURRENCY_ID = 1, ORIGIN_ID = aiVendors[i] }).ToArray();
            foreach (Commitment oCommitment in aoCommitments)
            {
                Assert.True(oCost.CreateCommitment(oCommitment) == ReturnCode.Success, Said(oBaton));
            }
            DataResponse oList = oCost.GetCommitmentList(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            Assert.True(oList?.DataList != null, Said(oBaton));
            // The list comes back sorted by reference number, hence the OrderBy on the expected
            // side.
            Assert.Equal(aoCommitments.Select(c => c.COMMITMENT_REF_NO).OrderBy(s => s), oList.DataList["COMMITMENT_LISTS"].Select(r => Field(r, "COMMITMENT_REF_NO").ToString()));
            // A work order on a tender is made only once the tender is accepted (or further on): an open tender, a draft (DraftTender's status), and an unknown one, are refused.
            Scalar("INSERT INTO TENDER_DTL (TENDER_ID, ORDER_ID, TENDER_STATUS) VALUES (33000, {0}::int, 0), (33002, {0}::int, {1}) RETURNING TENDER_ID", iOrderId.ToString(), ((int)CEnumerator.Tender.Statuses.Draft).ToString());
            foreach ((int iTender, string sSaid) in new[] { (33000, "once the tender is accepted"), (33002, "once the tender is accepted"), (33001, "does not exist") })
            {
                // Messages are cleared on each pass, so Contains sees only the text of that
                // tender's refusal.
                oBaton.Messages.Clear();
                Assert.NotEqual(ReturnCode.Success, oCost.CreateCommitment(new Commitment { PROCESS_ID = 1, CATEGORY_ID = 2, BUDGET_LINEITEM_ID = aoItems[0].BUDGET_LINEITEM_ID, COMMITMENT_REF_NO = Unique("CM"), COMMITMENT_TYPE = 1, COMMITMENT_DATE = new DateTime(2026, 2, 2), PAYMENT_DAYS = 30, TOTAL_AMOUNT = "100", CURRENCY_ID = 1, ORIGIN_ID = aiVendors[0], TENDER_ID = iTender }));
                Assert.True(Said(oBaton).Contains(sSaid), Said(oBaton));
            }
            // The vendor list of the project names the vendors of both commitments.
            DataResponse oVendors = new DataResponse();
            Assert.True(oCost.GetCommitmentVendorList(Request(sToken, ("ORDER_ID", (long)iOrderId)), ref oVendors) == ReturnCode.Success, Said(oBaton));
            // The vendor list follows the order of the inserted ids: the first commitment's
            // vendor, then the second's.
            Assert.Equal(aiVendors, oVendors.DataList["COMMITMENT_VENDOR_LIST"].Select(r => Convert.ToInt32(Field(r, "ORIGIN_ID"))));
            // The ADVANCED report gives each commitment's balance. With nothing invoiced yet, the
            // balances are the totals, 600 and 1200, sorted here so row order does not matter.
            DataResponse oReport = oCost.GetCommitments(Request(sToken, ("ORDER_ID", (long)iOrderId), ("ADVANCED", 1L)));
            Assert.True(oReport?.DataList != null, Said(oBaton));
            Assert.Equal(new[] { 600m, 1200m }, oReport.DataList["COMMITMENTS"].Select(r => Convert.ToDecimal(Field(r, "BALANCE_AMOUNT"))).OrderBy(d => d));

            // Payment terms of the first commitment, read back in their order.
            foreach (decimal dShare in new[] { 40m, 60m })
            {
                // The terms take 40 and 60 percent, with plans of 6 × share: 240 and 360. Together
                // they fill the first commitment's 600 and its 100 percent.
                PaymentTerm oTerm = new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { OBJECT_ID = aoCommitments[0].COMMITMENT_ID, OBJECT_TYPE = (int)CEnumerator.Objects.COST_COMMITMENT, PAYMENT_TERM_DESC = "Stage " + dShare, PAYMENT_PERCENTAGE = dShare, CERT_PLAN_START_DATE = new DateTime(2026, 4, 1), CERT_PLAN_FINISH_DATE = new DateTime(2026, 4, 30), CERT_PLAN_AMOUNT = 6 * dShare, SPENT_PLAN_DATE = new DateTime(2026, 5, 15) } };
                Assert.True(oCost.CreatePaymentTerms(oTerm) == ReturnCode.Success, "term " + Said(oBaton));
            }
            // A third term that takes the commitment's terms beyond 100 percent is refused.
            oBaton.Messages.Clear();
            // 40 + 60 + 10 would make 110 percent, so the extra term is refused with the exact
            // sentence checked next.
            Assert.NotEqual(ReturnCode.Success, oCost.CreatePaymentTerms(new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { OBJECT_ID = aoCommitments[0].COMMITMENT_ID, OBJECT_TYPE = (int)CEnumerator.Objects.COST_COMMITMENT, PAYMENT_TERM_DESC = "Extra", PAYMENT_PERCENTAGE = 10m, CERT_PLAN_START_DATE = new DateTime(2026, 4, 1), CERT_PLAN_FINISH_DATE = new DateTime(2026, 4, 30), CERT_PLAN_AMOUNT = 60m, SPENT_PLAN_DATE = new DateTime(2026, 5, 15) } }));
            Assert.Contains("The payment percentages of the terms go beyond 100.", Said(oBaton));
            DataResponse oTerms = oCost.GetPaymentTerms(Request(sToken, ("OBJECT_ID", (long)aoCommitments[0].COMMITMENT_ID.Value), ("OBJECT_TYPE", (long)CEnumerator.PaymentTermType.CONTRACTS)));
            Assert.True(oTerms?.DataList != null, Said(oBaton));
            // The terms are read back in the order they were created: 240, then 360.
            Assert.Equal(new[] { 240m, 360m }, oTerms.DataList["PAYMENT_TERMS"].Select(r => Convert.ToDecimal(Field(r, "CERT_PLAN_AMOUNT"))));

            // The payment cash flow of the project gives the planned payments of those terms in their month.
            DataResponse oFlow = oCost.GetPaymentCashflow(Request(sToken, ("ORDER_ID", (long)iOrderId), ("FROM_DATE", new DateTime(2026, 5, 1)), ("TO_DATE", new DateTime(2026, 5, 31)), ("DISTRIBUTION_INTERVAL", 1L)));
            Assert.True(oFlow?.DataList != null, Said(oBaton));
            // Both terms have their spent plan date in May. The May window at a monthly interval
            // therefore yields one row: 240 + 360 = 600.
            Assert.Equal(600m, Convert.ToDecimal(Field(Assert.Single(oFlow.DataList["CASHFLOW_PAYMENT"]), "PLANNED_AMOUNT")));

            // Terms of the second commitment come in one bulk import, in the order of their serial numbers.
            PaymentTermsRequest oBulk = new PaymentTermsRequest { Token = sToken, paymentTerms = new[] { 70m, 30m }.Select((d, i) => new PaymentTerm { PROCESS_ID = i + 1, paymentTermDetail = new PaymentTermDetail { SL_NO = 2 - i, OBJECT_ID = aoCommitments[1].COMMITMENT_ID, OBJECT_TYPE = (int)CEnumerator.Objects.COST_COMMITMENT, PAYMENT_TERM_DESC = "Bulk " + d, PAYMENT_PERCENTAGE = d, CERT_PLAN_START_DATE = new DateTime(2026, 6, 1), CERT_PLAN_FINISH_DATE = new DateTime(2026, 6, 30), CERT_PLAN_AMOUNT = 12 * d, SPENT_PLAN_DATE = new DateTime(2026, 7, 15) } }).ToList() };
            ProcessResponse oImported = oCost.BulkImportCommitmentPaymentTerms(oBulk);
            // ObjectInfo carries one entry per imported term, two here.
            Assert.True(oImported?.ObjectInfo?.Count == 2, "bulk " + Said(oBaton));
            oTerms = oCost.GetPaymentTerms(Request(sToken, ("OBJECT_ID", (long)aoCommitments[1].COMMITMENT_ID.Value), ("OBJECT_TYPE", (long)CEnumerator.PaymentTermType.CONTRACTS)));
            // Read back, the terms follow SL_NO, so Bulk 30 (number 1) comes before Bulk 70
            // (number 2).
            Assert.Equal(new[] { "Bulk 30", "Bulk 70" }, oTerms.DataList["PAYMENT_TERMS"].Select(r => Field(r, "PAYMENT_TERM_DESC").ToString()));
            oTerms = oCost.GetPaymentTerms(Request(sToken, ("OBJECT_ID", (long)aoCommitments[0].COMMITMENT_ID.Value), ("OBJECT_TYPE", (long)CEnumerator.PaymentTermType.CONTRACTS)));

            // The first term is renamed (UpdatePaymentTerms) and the second removed (RemovePaymentTerms); an unknown term is refused.
            int[] aiTerms = oTerms.DataList["PAYMENT_TERMS"].Select(r => Convert.ToInt32(Field(r, "PAYMENT_TERM_ID"))).ToArray();
            // Only the id and the new description are sent. The single term left after the removal
            // reads Advance.
            Assert.True(oCost.UpdatePaymentTerms(new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { PAYMENT_TERM_ID = aiTerms[0], PAYMENT_TERM_DESC = "Advance" } }) == ReturnCode.Success, "update term " + Said(oBaton));
            Assert.True(oCost.RemovePaymentTerms(new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { PAYMENT_TERM_ID = aiTerms[1] } }) == ReturnCode.Success, "remove term " + Said(oBaton));
            oTerms = oCost.GetPaymentTerms(Request(sToken, ("OBJECT_ID", (long)aoCommitments[0].COMMITMENT_ID.Value), ("OBJECT_TYPE", (long)CEnumerator.PaymentTermType.CONTRACTS)));
            Assert.Equal("Advance", Field(Assert.Single(oTerms.DataList["PAYMENT_TERMS"]), "PAYMENT_TERM_DESC").ToString());
            oBaton.Messages.Clear();
            // The id removed just before is sent again. No such term exists any more, so the
            // refusal says not found.
            Assert.NotEqual(ReturnCode.Success, oCost.RemovePaymentTerms(new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { PAYMENT_TERM_ID = aiTerms[1] } }));
            Assert.Contains("not found", Said(oBaton));

            // GetPaymentTermsDetails reads the terms of contracts and jobs (its rule): a contract's term, made on the first commitment, with its details; a request without a term is refused.
            PaymentTerm oContractTerm = new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { OBJECT_ID = aoCommitments[0].COMMITMENT_ID, OBJECT_TYPE = (int)CEnumerator.Objects.CONTRACT, PAYMENT_TERM_DESC = "Contract stage", CERT_PLAN_START_DATE = new DateTime(2026, 4, 1), CERT_PLAN_FINISH_DATE = new DateTime(2026, 4, 30), CERT_PLAN_AMOUNT = 50 } };
            Assert.True(oCost.CreatePaymentTerms(oContractTerm) == ReturnCode.Success, "contract term " + Said(oBaton));
            DataResponse oTermDetails = oCost.GetPaymentTermsDetails(Request(sToken, ("PAYMENT_TERM_ID", (long)oContractTerm.paymentTermDetail.PAYMENT_TERM_ID.Value)));
            Assert.True(oTermDetails?.DataList != null, "term details " + Said(oBaton));
            Assert.Equal("Contract stage", Field(Assert.Single(oTermDetails.DataList["PAYMENT_DETAILS"]), "PAYMENT_TERM_DESC").ToString());
            // Without PAYMENT_TERM_ID the method returns null instead of an empty response, and
            // leaves the sentence checked next.
            Assert.Null(oCost.GetPaymentTermsDetails(Request(sToken, ("ORDER_ID", (long)iOrderId))));
            Assert.Contains("No payment term was given (PAYMENT_TERM_ID).", Said(oBaton));

            // A term whose forecast is spread by a beta curve (alpha 2, beta 3) over four months to come (a forecast is spread only forward): BetaDistributeCommitmentPeymentTerm gives its monthly shares.
            oBaton.Messages.Clear();
            // The beta term's plan and forecast are both 360. Its window starts tomorrow and spans
            // 120 days, so the monthly spread lies wholly ahead of today.
            PaymentTerm oBeta = new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { OBJECT_ID = aoCommitments[0].COMMITMENT_ID, OBJECT_TYPE = (int)CEnumerator.Objects.COST_COMMITMENT, PAYMENT_TERM_DESC = "Beta", PAYMENT_PERCENTAGE = 60, CERT_PLAN_START_DATE = new DateTime(2026, 4, 1), CERT_PLAN_FINISH_DATE = new DateTime(2026, 4, 30), CERT_PLAN_AMOUNT = 360, CERT_FORECAST_AMOUNT = 360 },
                paymentTermDistributionHeader = new PaymentTermDistributionHeader { PAYMENT_DISTRIBUTION = (int)CEnumerator.CompareAmountBasedOn.Forecast, PAYMENT_DISTRIBUTION_TYPE = (int)CEnumerator.Task.BetaDistibutionType.ETC, PAYMENT_ALPHA_VALUE = 2, PAYMENT_BETA_VALUE = 3, PAYMENT_DIST_FROM = DateTime.Today.AddDays(1), PAYMENT_DIST_TO = DateTime.Today.AddDays(121), PAYMENT_DISTRIBUTION_INTERVAL = (int)CEnumerator.Interval.MONTH, PAYMENT_WEEK_START = 1, SHOW_CUMULATIVE = 1 } };
            Assert.True(oCost.CreatePaymentTerms(oBeta) == ReturnCode.Success, "beta term " + Said(oBaton));
            DataResponse oCurve = oCost.BetaDistributeCommitmentPeymentTerm(Request(sToken, ("PAYMENT_TERM_ID", (long)oBeta.paymentTermDetail.PAYMENT_TERM_ID.Value)));
            Assert.True(oCurve?.DataList != null && oCurve.DataList.ContainsKey("DISTRIBUTION_DTL"), "beta " + Said(oBaton));
            // With SHOW_CUMULATIVE set, the last row's TERM_FORECAST_AMOUNT is expected to hold
            // the whole forecast of 360. Rounding to two places absorbs the curve's fractions.
            Assert.Equal(360m, Math.Round(Convert.ToDecimal(Field(oCurve.DataList["DISTRIBUTION_DTL"].Last(), "TERM_FORECAST_AMOUNT")), 2));
            // ManageCommitmentPaymentTermDistribution keeps that forecast as child terms of the beta term, one a month.
            PaymentTermsRequest oShares = new PaymentTermsRequest { Token = sToken, paymentTerms = new[] { 150m, 210m }.Select((d, i) => new PaymentTerm { PROCESS_ID = i + 1, paymentTermDetail = new PaymentTermDetail { PARENT_PAYMENT_TERM_ID = oBeta.paymentTermDetail.PAYMENT_TERM_ID, CERT_FORECAST_FINISH_DATE = DateTime.Today.AddDays(31 + 30 * i), CERT_FORECAST_AMOUNT = d } }).ToList() };
            Assert.NotNull(oCost.ManageCommitmentPaymentTermDistribution(oShares));
            oTerms = oCost.GetPaymentTerms(Request(sToken, ("OBJECT_ID", (long)aoCommitments[0].COMMITMENT_ID.Value), ("OBJECT_TYPE", (long)CEnumerator.PaymentTermType.CONTRACTS)));
            // Only rows whose parent is the beta term are summed, in their stored order.
            Assert.True(new[] { 150m, 210m }.SequenceEqual(oTerms.DataList["PAYMENT_TERMS"].Where(r => Convert.ToString(Field(r, "PARENT_PAYMENT_TERM_ID")) == oBeta.paymentTermDetail.PAYMENT_TERM_ID.ToString()).Select(r => Convert.ToDecimal(Field(r, "CERT_FORECAST_AMOUNT")))), "distribution " + Said(oBaton));
            // UpdatePaymentTerms changes the distribution header of the beta term (its beta value) beside the term itself.
            Assert.True(oCost.UpdatePaymentTerms(new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { PAYMENT_TERM_ID = oBeta.paymentTermDetail.PAYMENT_TERM_ID, PAYMENT_TERM_DESC = "Beta, revised" }, paymentTermDistributionHeader = new PaymentTermDistributionHeader { PAYMENT_BETA_VALUE = 4 } }) == ReturnCode.Success, "update beta " + Said(oBaton));
            // The header change is read from COST_COMMITMENT_PAYMENT_DISTRIBUTION_HDR itself: the
            // beta value now reads 4.
            Assert.Equal(4m, Convert.ToDecimal(Scalar("SELECT PAYMENT_BETA_VALUE FROM COST_COMMITMENT_PAYMENT_DISTRIBUTION_HDR WHERE PAYMENT_TERM_ID = {0}::int", oBeta.paymentTermDetail.PAYMENT_TERM_ID.ToString())));
            // Spread by its plan (CompareAmountBasedOn.Plan, as its check reads it), the term gives its plan amount: LAC, which it had been numbered apart from.
            Assert.True(oCost.UpdatePaymentTerms(new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { PAYMENT_TERM_ID = oBeta.paymentTermDetail.PAYMENT_TERM_ID, PAYMENT_TERM_DESC = "Beta, by plan" }, paymentTermDistributionHeader = new PaymentTermDistributionHeader { PAYMENT_DISTRIBUTION = (int)CEnumerator.CompareAmountBasedOn.Plan } }) == ReturnCode.Success, "plan beta " + Said(oBaton));
            // This term's plan and forecast are both 360, so the plan-based spread ends on the
            // same 360.
            oCurve = oCost.BetaDistributeCommitmentPeymentTerm(Request(sToken, ("PAYMENT_TERM_ID", (long)oBeta.paymentTermDetail.PAYMENT_TERM_ID.Value)));
            Assert.Equal(360m, Math.Round(Convert.ToDecimal(Field(oCurve.DataList["DISTRIBUTION_DTL"].Last(), "TERM_FORECAST_AMOUNT")), 2));
            // An unknown term is refused with its text (CST_COMMITMENT 11@CCost.ValidatBetaDistributeCommitmentPeymentTerm; it shared 1 with the caught failure, "{0}" unfilled).
            oBaton.Messages.Clear();
            // The return value is not checked. The refusal is read from the message alone.
            oCost.BetaDistributeCommitmentPeymentTerm(Request(sToken, ("PAYMENT_TERM_ID", 999999L)));
            Assert.Contains("The payment term was not found.", Said(oBaton));

            // Invoices against the commitments, listed for the project and read back by their details.
            CommitmentInvoice[] aoInvoices = aoCommitments.Select(c => new CommitmentInvoice { PROCESS_ID = 1, invoiceHeader = new InvoiceHeader { COMMITMENT_ID = c.COMMITMENT_ID, INVOICE_REF_NO = Unique("INV"), INVOICE_DESC = "Invoice of " + c.COMMITMENT_REF_NO, INVOICE_DATE = new DateTime(2026, 5, 20), INVOICE_AMOUNT = 100, PAYMENT_STATUS = (int)CEnumerator.Cost.CommitmentInvoicePaymentStatus.GRN, CONVERSION_RATE = 1 } }).ToArray();
            // The first carries a document (written here), checked and pinned to its revision.
            Query("INSERT INTO DOC_INFO (IDOC_ID, INT_REV_NO) VALUES (33000, 3) ON CONFLICT DO NOTHING RETURNING IDOC_ID");
            // Only the first invoice carries the attachment, so only its INVOICE_ID finds a row in
            // COST_COMMITMENT_INVOICE_ATTACHMENTS.
            aoInvoices[0].invoiceAttachments = new List<InvoiceAttachment> { new InvoiceAttachment { OPERATION_ID = (int)CEnumerator.Operation.AddInvoiceAttachment, OBJECT_TYPE = (int)CEnumerator.DocumentObjectType.InvoiceDocument, OBJECT_ID = 33000 } };
            foreach (CommitmentInvoice oInvoice in aoInvoices)
            {
                // CreateCommitmentInvoice writes INVOICE_ID back onto the header, and the
                // attachment check below reads it.
                Assert.True(oCost.CreateCommitmentInvoice(oInvoice) == ReturnCode.Success, "invoice " + Said(oBaton));
            }
            DataResponse oInvoices = oCost.GetCommitmentInvoiceList(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            Assert.True(oInvoices?.DataList != null, Said(oBaton));
            // Invoices are listed in reference-number order, which is why the expected side is
            // sorted.
            Assert.Equal(aoInvoices.Select(i => i.invoiceHeader.INVOICE_REF_NO).OrderBy(n => n), oInvoices.DataList["COMMITMENT_INVOICE_LIST"].Select(r => Field(r, "INVOICE_REF_NO").ToString()));
            // The first listed invoice is read back by its id, and its single header row shows the
            // amount of 100.
            DataResponse oInvoiceDetails = oCost.GetCommitmentInvoiceDetails(Request(sToken, ("INVOICE_ID", (long)Convert.ToInt32(Field(oInvoices.DataList["COMMITMENT_INVOICE_LIST"][0], "INVOICE_ID")))));
            Assert.True(oInvoiceDetails?.DataList != null, Said(oBaton));
            Assert.Equal(100m, Convert.ToDecimal(Field(Assert.Single(oInvoiceDetails.DataList["COMMITMENT_INVOICE_HDR"]), "INVOICE_AMOUNT")));
            // The attachment row keeps OBJECT_REV_NO 3, the revision written into DOC_INFO above.
            Assert.Equal(3, Convert.ToInt32(Scalar("SELECT OBJECT_REV_NO FROM COST_COMMITMENT_INVOICE_ATTACHMENTS WHERE OBJECT_ID = 33000 AND INVOICE_ID = {0}::int", aoInvoices[0].invoiceHeader.INVOICE_ID.ToString())));

            // The second commitment's total drops from 1200 to 900, which later gives its balance
            // of 800.
            aoCommitments[1].TOTAL_AMOUNT = "900";
            aoCommitments[1].COMMITMENT_DESCRIPTION = "Rebar, revised";
            // The update attaches a stored file (an added attachment, operation 26, of object type FILE, as ValidateUpdateCommitment checks it).
            aoCommitments[1].commitmentAttachments = new List<CommitmentAttachments> { new CommitmentAttachments { OPERATION_ID = 26, OBJECT_TYPE = (int)CEnumerator.ObjectTypes.FILE, OBJECT_ID = Convert.ToInt32(Scalar("INSERT INTO FILE_INDEX (FILE_ID, ORIGINAL_F_NAME) VALUES (33000, 'rebar.pdf') ON CONFLICT DO NOTHING RETURNING FILE_ID") ?? 33000), DESCRIPTION = "Bar schedule" } };
            Assert.True(oCost.UpdateCommitment(aoCommitments[1]) == ReturnCode.Success, Said(oBaton));
            // Id and description are joined in SQL, so one scalar checks both.
            Assert.Equal("33000 Bar schedule", Scalar("SELECT OBJECT_ID || ' ' || ATTACHMENT_DESCRIPTION FROM COST_COMMITMENT_ATTACHMENTS WHERE COMMITMENT_ID = {0}::int", aoCommitments[1].COMMITMENT_ID.ToString()));
            // An added document that does not exist is refused (an attachment of any other object type is taken as a document).
            aoCommitments[1].commitmentAttachments = new List<CommitmentAttachments> { new CommitmentAttachments { OPERATION_ID = 26, OBJECT_TYPE = (int)CEnumerator.ObjectTypes.CDO, OBJECT_ID = -33000, DESCRIPTION = "Nothing" } };
            Assert.NotEqual(ReturnCode.Success, oCost.UpdateCommitment(aoCommitments[1]));
            Assert.Contains("The attached document was not found.", Said(oBaton));
            oBaton.Messages.Clear();
            // The attachments are dropped from the object, so later updates of this commitment do
            // not send them again.
            aoCommitments[1].commitmentAttachments = null;
            oBaton.Messages.Clear();
            // An id that matches no commitment gives Failure itself, not just any code other than
            // Success.
            Assert.Equal(ReturnCode.Failure, oCost.UpdateCommitment(new Commitment { PROCESS_ID = 1, COMMITMENT_ID = -34100, COMMITMENT_DESCRIPTION = "Nowhere" }));
            Assert.Contains("The commitment was not found.", Said(oBaton));
            oReport = oCost.GetCommitments(Request(sToken, ("ORDER_ID", (long)iOrderId), ("ADVANCED", 1L)));
            // The report's open amounts are the commitments' totals less the invoices of 100 on each.
            Assert.Equal(new[] { 500m, 800m }, oReport.DataList["COMMITMENTS"].Select(r => Convert.ToDecimal(Field(r, "BALANCE_AMOUNT"))).OrderBy(d => d));

            // An invoice whose goods were received (GRN) is not edited; one without a payment status is edited, read back and removed.
            oBaton.Messages.Clear();
            // The first listed invoice is one of the two GRN invoices made above.
            int iGrnInvoice = Convert.ToInt32(Field(oInvoices.DataList["COMMITMENT_INVOICE_LIST"][0], "INVOICE_ID"));
            Assert.NotEqual(ReturnCode.Success, oCost.UpdateCommitmentInvoice(new CommitmentInvoice { PROCESS_ID = 1, invoiceHeader = new InvoiceHeader { INVOICE_ID = iGrnInvoice, INVOICE_DESC = "Edited" } }));
            Assert.Contains("cannot be edited", Said(oBaton));
            // Without PAYMENT_STATUS this invoice of 50 counts as open and may be edited.
            CommitmentInvoice oOpen = new CommitmentInvoice { PROCESS_ID = 1, invoiceHeader = new InvoiceHeader { COMMITMENT_ID = aoCommitments[0].COMMITMENT_ID, INVOICE_REF_NO = Unique("INV"), INVOICE_DESC = "Open invoice", INVOICE_DATE = new DateTime(2026, 5, 21), INVOICE_AMOUNT = 50, CONVERSION_RATE = 1 } };
            Assert.True(oCost.CreateCommitmentInvoice(oOpen) == ReturnCode.Success, "open invoice " + Said(oBaton));
            // Its id is found in the project's list by its reference number.
            int iOpenInvoice = Convert.ToInt32(Field(oCost.GetCommitmentInvoiceList(Request(sToken, ("ORDER_ID", (long)iOrderId))).DataList["COMMITMENT_INVOICE_LIST"].Single(r => Field(r, "INVOICE_REF_NO").ToString() == oOpen.invoiceHeader.INVOICE_REF_NO), "INVOICE_ID"));
            // Description and amount change together, and both are read back from the details
            // below.
            Assert.True(oCost.UpdateCommitmentInvoice(new CommitmentInvoice { PROCESS_ID = 1, invoiceHeader = new InvoiceHeader { INVOICE_ID = iOpenInvoice, INVOICE_DESC = "Open invoice, revised", INVOICE_AMOUNT = 60 } }) == ReturnCode.Success, "update invoice " + Said(oBaton));
            List<BaseDataType> oEdited = Assert.Single(oCost.GetCommitmentInvoiceDetails(Request(sToken, ("INVOICE_ID", (long)iOpenInvoice))).DataList["COMMITMENT_INVOICE_HDR"]);
            Assert.Equal("Open invoice, revised", Field(oEdited, "INVOICE_DESC").ToString());
            Assert.Equal(60m, Convert.ToDecimal(Field(oEdited, "INVOICE_AMOUNT")));
            // The update attaches the document, checked and pinned to its revision; attaching it again is refused.
            CommitmentInvoice oAttach = new CommitmentInvoice { PROCESS_ID = 1, invoiceHeader = new InvoiceHeader { INVOICE_ID = iOpenInvoice }, invoiceAttachments = new List<InvoiceAttachment> { new InvoiceAttachment { OPERATION_ID = (int)CEnumerator.Operations.Add, INVOICE_ID = iOpenInvoice, OBJECT_TYPE = (int)CEnumerator.Cost.Object.Document, OBJECT_ID = 33000 } } };
            Assert.True(oCost.UpdateCommitmentInvoice(oAttach) == ReturnCode.Success, "attach " + Said(oBaton));
            Assert.Equal(3, Convert.ToInt32(Field(Assert.Single(oCost.GetCommitmentInvoiceDetails(Request(sToken, ("INVOICE_ID", (long)iOpenInvoice))).DataList["COMMITMENT_INVOICE_ATTACHMENTS"]), "OBJECT_REV_NO")));
            // The identical request finds the document already on the invoice and is refused.
            Assert.NotEqual(ReturnCode.Success, oCost.UpdateCommitmentInvoice(oAttach));
            Assert.Contains("already attached", Said(oBaton));
            Assert.True(oCost.RemoveCommitmentInvoice(new CommitmentInvoice { PROCESS_ID = 1, invoiceHeader = new InvoiceHeader { INVOICE_ID = iOpenInvoice } }) == ReturnCode.Success, "remove invoice " + Said(oBaton));
            // After the open invoice is removed, the two GRN invoices remain.
            Assert.Equal(2, oCost.GetCommitmentInvoiceList(Request(sToken, ("ORDER_ID", (long)iOrderId))).DataList["COMMITMENT_INVOICE_LIST"].Count);

            oBaton.Messages.Clear();
            // The new commitment reuses the first commitment's reference number. Its other values
            // do not matter to the check.
            Commitment oAgain = new Commitment { PROCESS_ID = 3, CATEGORY_ID = 2, BUDGET_LINEITEM_ID = aoItems[0].BUDGET_LINEITEM_ID, COMMITMENT_REF_NO = aoCommitments[0].COMMITMENT_REF_NO, COMMITMENT_TYPE = 1, PAYMENT_DAYS = 30, TOTAL_AMOUNT = "1" };
            Assert.NotEqual(ReturnCode.Success, oCost.CreateCommitment(oAgain));
            // On refusal no id is written back, so COMMITMENT_ID stays null.
            Assert.Null(oAgain.COMMITMENT_ID);
            Assert.Contains("already exists", Said(oBaton));

            // RemoveCommitment refuses a commitment that a change request was made on (a work-order request with an item on it), and removes the other with its invoice and payment terms.
            ChangeRequest oOnFirst = new ChangeRequest { PROCESS_ID = 1, changeRequestHeader = new ChangeRequestHeader { ORDER_ID = iOrderId, CHANGE_REQUEST_REF_NO = Unique("CR"), CHANGE_REQUEST_TYPE = (int)CEnumerator.Cost.ChangeRequestType.NewVessel, CHANGE_REQUEST_STATUS = (int)CEnumerator.Cost.ChangeRequestStatus.DRAFT, CHANGE_REQUEST_DATE = new DateTime(2026, 3, 2) },
                changeRequestDetail = new List<ChangeRequestDetail> { new ChangeRequestDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.CREATE_CHANGE_REQUEST_ITEM, OBJECT_ID = aoCommitments[0].COMMITMENT_ID, QUANTITY = 1, RATE = "70", AMOUNT = 70 } } };
            // The request's item points at the first commitment through OBJECT_ID. That link is
            // what ties the commitment to the change request.
            Assert.True(oCost.CreateChangeRequest(oOnFirst) == ReturnCode.Success, Said(oBaton));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oCost.RemoveCommitment(aoCommitments[0]));
            // The refusal names the blocking change request by its reference number.
            Assert.Contains(oOnFirst.changeRequestHeader.CHANGE_REQUEST_REF_NO, Said(oBaton));
            // The second commitment has no change request, so it goes, together with its invoice
            // and its two bulk payment terms.
            Assert.True(oCost.RemoveCommitment(aoCommitments[1]) == ReturnCode.Success, Said(oBaton));
            Assert.NotEqual(ReturnCode.Success, oCost.RemoveCommitment(aoCommitments[1]));
            // A second removal fails, and the last message is the does-not-exist sentence.
            Assert.EndsWith("The commitment does not exist.", Said(oBaton));
            // No payment term of the removed commitment is left, although it had two from the bulk
            // import.
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT count(*) FROM COST_COMMITMENT_PAYMENT_TERMS WHERE OBJECT_ID = {0}::int AND OBJECT_TYPE = {1}::int",
                aoCommitments[1].COMMITMENT_ID.ToString(), ((int)CEnumerator.Objects.COST_COMMITMENT).ToString())));
            oList = oCost.GetCommitmentList(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            Assert.Equal(aoCommitments[0].COMMITMENT_REF_NO, Field(Assert.Single(oList.DataList["COMMITMENT_LISTS"]), "COMMITMENT_REF_NO").ToString());
            oInvoices = oCost.GetCommitmentInvoiceList(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            // Only the first commitment's invoice remains in the project list.
            Assert.Equal(aoInvoices[0].invoiceHeader.INVOICE_REF_NO, Field(Assert.Single(oInvoices.DataList["COMMITMENT_INVOICE_LIST"]), "INVOICE_REF_NO").ToString());
        }

        /// <summary>
        /// Two change requests and two change orders on a project are read back through their lists and details, updated and removed;
        /// a reference number used twice is refused.
        /// </summary>
        [Fact]
        public void ChangeRequestsAndOrdersOfAProjectAreListedAndADuplicateReferenceIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoItems) = Budgeted(33100);
            CCost oCost = new CCost(ref oBaton);
            // One EditCost request per budget line item, each with a single item of 2 at 50 = 100
            // on that budget line item.
            ChangeRequest[] aoRequests = aoItems.Select(b => new ChangeRequest { PROCESS_ID = 1, changeRequestHeader = new ChangeRequestHeader { ORDER_ID = iOrderId, CHANGE_REQUEST_REF_NO = Unique("CR"), CHANGE_REQUEST_TYPE = (int)CEnumerator.Cost.ChangeRequestType.EditCost, CHANGE_REQUEST_STATUS = (int)CEnumerator.Cost.ChangeRequestStatus.DRAFT, CHANGE_REQUEST_REMARKS = "More " + b.BUDGET_LINEITEM_DESC, CHANGE_REQUEST_DATE = new DateTime(2026, 3, 2) },
                changeRequestDetail = new List<ChangeRequestDetail> { new ChangeRequestDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.CREATE_CHANGE_REQUEST_ITEM, OBJECT_ID = b.BUDGET_LINEITEM_ID, QUANTITY = 2, RATE = "50", AMOUNT = 100, CHANGE_REQUEST_DTL_REMARKS = "Extra " + b.BUDGET_LINEITEM_DESC } } }).ToArray();
            foreach (ChangeRequest oRequest in aoRequests)
            {
                Assert.True(oCost.CreateChangeRequest(oRequest) == ReturnCode.Success, Said(oBaton));
            }
            DataResponse oList = oCost.GetChangeRequestList(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            Assert.True(oList?.DataList != null, Said(oBaton));
            // The list returns requests sorted by reference number.
            Assert.Equal(aoRequests.Select(r => r.changeRequestHeader.CHANGE_REQUEST_REF_NO).OrderBy(n => n), oList.DataList["CHANGE_REQUEST_ITEM_DTL"].Select(r => Field(r, "CHANGE_REQUEST_REF_NO").ToString()));
            // The header is replaced by one holding only id, type and remarks. The detail list
            // still holds the original create item.
            aoRequests[1].changeRequestHeader = new ChangeRequestHeader { CHANGE_REQUEST_ID = aoRequests[1].changeRequestHeader.CHANGE_REQUEST_ID, CHANGE_REQUEST_TYPE = (int)CEnumerator.Cost.ChangeRequestType.EditCost, CHANGE_REQUEST_REMARKS = "Rebar, revised" };
            // A second item on a budget line item the request already has is refused; the header alone (naming its type) is then updated.
            Assert.NotEqual(ReturnCode.Success, oCost.UpdateChangeRequest(aoRequests[1]));
            Assert.Contains("already has an item", Said(oBaton));
            aoRequests[1].changeRequestDetail = null;
            // With the detail list set to null, only the header is updated.
            Assert.True(oCost.UpdateChangeRequest(aoRequests[1]) == ReturnCode.Success, Said(oBaton));
            DataResponse oDetails = oCost.GetChangeRequestDetails(Request(sToken, ("CHANGE_REQUEST_ID", (long)aoRequests[1].changeRequestHeader.CHANGE_REQUEST_ID.Value)));
            Assert.Equal("Rebar, revised", Field(Assert.Single(oDetails.DataList["CHANGE_REQUEST_HDR"]), "CHANGE_REQUEST_REMARKS").ToString());
            // The item keeps its remarks, Extra Rebar, since only the header changed.
            Assert.Equal("Extra Rebar", Field(Assert.Single(oDetails.DataList["CHANGE_REQUEST_ITEM_DTL"]), "CHANGE_REQUEST_DTL_REMARKS").ToString());
            // Its item is updated, then removed, through UpdateChangeRequest.
            int iRequestItem = Convert.ToInt32(Field(oDetails.DataList["CHANGE_REQUEST_ITEM_DTL"][0], "CHANGE_REQUEST_DTL_ID"));
            // 3 at 50 gives the amount of 150 checked after the update.
            aoRequests[1].changeRequestDetail = new List<ChangeRequestDetail> { new ChangeRequestDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.UPDATE_CHANGE_REQUEST_ITEM, CHANGE_REQUEST_DTL_ID = iRequestItem, OBJECT_ID = aoItems[1].BUDGET_LINEITEM_ID, QUANTITY = 3, RATE = "50", AMOUNT = 150, CHANGE_REQUEST_DTL_REMARKS = "Three more" } };
            Assert.True(oCost.UpdateChangeRequest(aoRequests[1]) == ReturnCode.Success, "update item " + Said(oBaton));
            oDetails = oCost.GetChangeRequestDetails(Request(sToken, ("CHANGE_REQUEST_ID", (long)aoRequests[1].changeRequestHeader.CHANGE_REQUEST_ID.Value)));
            Assert.Equal(150m, Convert.ToDecimal(Field(Assert.Single(oDetails.DataList["CHANGE_REQUEST_ITEM_DTL"]), "AMOUNT")));
            aoRequests[1].changeRequestDetail = new List<ChangeRequestDetail> { new ChangeRequestDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.REMOVE_CHANGE_REQUEST_ITEM, CHANGE_REQUEST_DTL_ID = iRequestItem } };
            Assert.True(oCost.UpdateChangeRequest(aoRequests[1]) == ReturnCode.Success, "remove item " + Said(oBaton));
            oDetails = oCost.GetChangeRequestDetails(Request(sToken, ("CHANGE_REQUEST_ID", (long)aoRequests[1].changeRequestHeader.CHANGE_REQUEST_ID.Value)));
            // After the removal the request has no items, though the request itself still exists.
            Assert.Empty(oDetails.DataList["CHANGE_REQUEST_ITEM_DTL"]);
            aoRequests[1].changeRequestDetail = null;
            // Removing items without naming any is refused with its own text (WrenchGeneral 2).
            Assert.NotEqual(ReturnCode.Success, oCost.RemoveChangeRequestItem(aoRequests[1]));
            Assert.Contains("items to remove are missing", Said(oBaton));

            // Change orders of the same project with an item each: created (type 64), listed, read, updated and removed.
            ChangeOrder[] aoOrders = aoItems.Select(b => new ChangeOrder { PROCESS_ID = 1, changeOrderHeader = new ChangeOrderHeader { ORDER_ID = iOrderId, CHANGE_ORDER_REF_NO = Unique("CO"), CHANGE_ORDER_TYPE = 64, CHANGE_ORDER_STATUS = (int)CEnumerator.Cost.ChangeOrderStatus.DRAFT, CHANGE_ORDER_REMARKS = "Order " + b.BUDGET_LINEITEM_DESC, CHANGE_ORDER_DATE = new DateTime(2026, 3, 3) },
                changeOrderDetail = new List<ChangeOrderDetail> { new ChangeOrderDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.ChangeOrderAddItem, OBJECT_ID = b.BUDGET_LINEITEM_ID, QUANTITY = 3, RATE = "40", AMOUNT = 120, CHANGE_ORDER_DTL_REMARKS = "Order of " + b.BUDGET_LINEITEM_DESC } } }).ToArray();
            oBaton.Messages.Clear();
            foreach (ChangeOrder oNew in aoOrders)
            {
                // CreateChangeOrder writes CHANGE_ORDER_ID and each item's CHANGE_ORDER_DTL_ID
                // back onto the objects, and the update below reads them.
                Assert.True(oCost.CreateChangeOrder(oNew) == ReturnCode.Success, "create " + Said(oBaton));
            }
            DataResponse oOrders = oCost.GetChangeOrderList(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            Assert.True(oOrders?.DataList != null, Said(oBaton));
            Assert.Equal(aoOrders.Select(o => o.changeOrderHeader.CHANGE_ORDER_REF_NO).OrderBy(n => n), oOrders.DataList["CHANGE_ORDER_ITEM_DTL"].Select(r => Field(r, "CHANGE_ORDER_REF_NO").ToString()));
            // The update renames the second order (naming its type), changes its item and adds one on the other budget line item.
            int iOrderItem = aoOrders[1].changeOrderDetail[0].CHANGE_ORDER_DTL_ID.Value;
            aoOrders[1].changeOrderHeader = new ChangeOrderHeader { CHANGE_ORDER_ID = aoOrders[1].changeOrderHeader.CHANGE_ORDER_ID, CHANGE_ORDER_TYPE = 64, CHANGE_ORDER_REMARKS = "Rebar order, revised" };
            // The existing item becomes 4 at 40 = 160, and a new item of 1 at 100 = 100 is added
            // on the first budget line item.
            aoOrders[1].changeOrderDetail = new List<ChangeOrderDetail>
            {
                new ChangeOrderDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.ChangeOrderUpdateItem, CHANGE_ORDER_DTL_ID = iOrderItem, QUANTITY = 4, RATE = "40", AMOUNT = 160, CHANGE_ORDER_DTL_REMARKS = "Four" },
                new ChangeOrderDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.ChangeOrderAddItem, OBJECT_ID = aoItems[0].BUDGET_LINEITEM_ID, QUANTITY = 1, RATE = "100", AMOUNT = 100, CHANGE_ORDER_DTL_REMARKS = "One" },
            };
            Assert.True(oCost.UpdateChangeOrder(aoOrders[1]) == ReturnCode.Success, "update " + Said(oBaton));
            DataResponse oOrder = oCost.GetChangeOrderDetails(Request(sToken, ("CHANGE_ORDER_ID", (long)aoOrders[1].changeOrderHeader.CHANGE_ORDER_ID.Value)));
            Assert.True(oOrder?.DataList != null, Said(oBaton));
            Assert.Equal("Rebar order, revised", Field(Assert.Single(oOrder.DataList["CHANGE_ORDER_HDR"]), "CHANGE_ORDER_REMARKS").ToString());
            // Items come back in creation order, the changed one first, then the added one, each
            // shown as remarks:amount.
            Assert.Equal(new[] { "Four:160", "One:100" }, oOrder.DataList["CHANGE_ORDER_ITEM_DTL"].Select(r => Field(r, "CHANGE_ORDER_DTL_REMARKS") + ":" + Convert.ToDecimal(Field(r, "AMOUNT")).ToString("0")));
            // An update or removal of an item the order does not hold is refused, and so is the order's update.
            foreach (int iOperation in new[] { (int)CEnumerator.Cost.Operations.ChangeOrderUpdateItem, (int)CEnumerator.Cost.Operations.ChangeOrderRemoveItem })
            {
                oBaton.Messages.Clear();
                // int.MaxValue is an item id the order does not hold. The update and the remove
                // operation get the same refusal.
                aoOrders[1].changeOrderDetail = new List<ChangeOrderDetail> { new ChangeOrderDetail { OPERATION_ID = iOperation, CHANGE_ORDER_DTL_ID = int.MaxValue, QUANTITY = 2, RATE = "40", AMOUNT = 80 } };
                Assert.NotEqual(ReturnCode.Success, oCost.UpdateChangeOrder(aoOrders[1]));
                Assert.Contains("budget line item of the item was not found", Said(oBaton));
            }
            // An item on an unknown budget line item and a second item on the same budget line item are refused; the changed item is then removed.
            oBaton.Messages.Clear();
            // An add on budget line item int.MaxValue finds no budget line item.
            aoOrders[1].changeOrderDetail = new List<ChangeOrderDetail> { new ChangeOrderDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.ChangeOrderAddItem, OBJECT_ID = int.MaxValue, QUANTITY = 1, RATE = "100", AMOUNT = 100 } };
            Assert.NotEqual(ReturnCode.Success, oCost.UpdateChangeOrder(aoOrders[1]));
            Assert.Contains("budget line item of the change order item was not found", Said(oBaton));
            // An add on the first budget line item is refused, because the order already holds it
            // through the One item.
            aoOrders[1].changeOrderDetail = new List<ChangeOrderDetail> { new ChangeOrderDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.ChangeOrderAddItem, OBJECT_ID = aoItems[0].BUDGET_LINEITEM_ID, QUANTITY = 1, RATE = "100", AMOUNT = 100 } };
            Assert.NotEqual(ReturnCode.Success, oCost.UpdateChangeOrder(aoOrders[1]));
            Assert.Contains("already has an item", Said(oBaton));
            // Removing the changed item leaves One as the only item.
            aoOrders[1].changeOrderDetail = new List<ChangeOrderDetail> { new ChangeOrderDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.ChangeOrderRemoveItem, CHANGE_ORDER_DTL_ID = iOrderItem } };
            Assert.True(oCost.UpdateChangeOrder(aoOrders[1]) == ReturnCode.Success, "remove item " + Said(oBaton));
            oOrder = oCost.GetChangeOrderDetails(Request(sToken, ("CHANGE_ORDER_ID", (long)aoOrders[1].changeOrderHeader.CHANGE_ORDER_ID.Value)));
            Assert.Equal("One", Field(Assert.Single(oOrder.DataList["CHANGE_ORDER_ITEM_DTL"]), "CHANGE_ORDER_DTL_REMARKS").ToString());
            // The first order is removed, leaving only the revised second order in the list.
            Assert.True(oCost.RemoveChangeOrder(aoOrders[0]) == ReturnCode.Success, Said(oBaton));
            oOrders = oCost.GetChangeOrderList(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            Assert.Equal("Rebar order, revised", Field(Assert.Single(oOrders.DataList["CHANGE_ORDER_ITEM_DTL"]), "CHANGE_ORDER_REMARKS").ToString());
            // Approving the order (the cost objects' approve right, CAN_COMPLETE at master level) stamps its approver (UpdateChangeOrder stamps at 3 and 4).
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.COST, "ADMIN", (int)CEnumerator.Masters.Security.Approve);
            oBaton.Messages.Clear();
            // The status is set to Approved on the header object used for the update. The empty
            // detail list sends no item operations.
            aoOrders[1].changeOrderHeader.CHANGE_ORDER_STATUS = (int)CEnumerator.Cost.ChangeOrderStatus.Approved;
            aoOrders[1].changeOrderDetail = new List<ChangeOrderDetail>();
            Assert.True(oCost.UpdateChangeOrder(aoOrders[1]) == ReturnCode.Success, "approve " + Said(oBaton));
            // Status and approver are joined in SQL. 3 is the status stored after approval, and
            // true shows APPROVED_REJECTED_USER_ID was filled.
            Assert.Equal("3:true", Scalar("SELECT CHANGE_ORDER_STATUS || ':' || (APPROVED_REJECTED_USER_ID IS NOT NULL) FROM COST_CHANGE_ORDER_HDR WHERE CHANGE_ORDER_ID = {0}::int", aoOrders[1].changeOrderHeader.CHANGE_ORDER_ID.ToString())?.ToString());

            oBaton.Messages.Clear();
            // A new request that reuses the first request's reference number is refused.
            ChangeRequest oAgain = new ChangeRequest { PROCESS_ID = 1, changeRequestHeader = new ChangeRequestHeader { ORDER_ID = iOrderId, CHANGE_REQUEST_REF_NO = aoRequests[0].changeRequestHeader.CHANGE_REQUEST_REF_NO, CHANGE_REQUEST_TYPE = (int)CEnumerator.Cost.ChangeRequestType.EditCost, CHANGE_REQUEST_STATUS = (int)CEnumerator.Cost.ChangeRequestStatus.DRAFT } };
            Assert.NotEqual(ReturnCode.Success, oCost.CreateChangeRequest(oAgain));
            Assert.Contains("already exists", Said(oBaton));

            Assert.True(oCost.RemoveChangeRequest(aoRequests[0]) == ReturnCode.Success, Said(oBaton));
            // A second removal of the same request fails, with the not-found sentence as the last
            // message.
            Assert.NotEqual(ReturnCode.Success, oCost.RemoveChangeRequest(aoRequests[0]));
            Assert.EndsWith("The change request was not found.", Said(oBaton));
            oList = oCost.GetChangeRequestList(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            // Only the revised second request remains.
            Assert.Equal("Rebar, revised", Field(Assert.Single(oList.DataList["CHANGE_REQUEST_ITEM_DTL"]), "CHANGE_REQUEST_REMARKS").ToString());

            // Orders made without ORDER_ID take the project of their first item: a work order's (type 63) from its commitment, whose item is then
            // updated through UpdateChangeOrder, and a transfer's (type 64) from its budget line item; an unknown commitment is refused.
            Commitment[] aoWork = new[] { "Work order", "More work" }.Select(d => new Commitment { PROCESS_ID = 1, CATEGORY_ID = 2, BUDGET_LINEITEM_ID = aoItems[0].BUDGET_LINEITEM_ID, COMMITMENT_REF_NO = Unique("CM"), COMMITMENT_DESCRIPTION = d, COMMITMENT_TYPE = 1, COMMITMENT_DATE = new DateTime(2026, 2, 2), PAYMENT_DAYS = 30, TOTAL_AMOUNT = "500", CURRENCY_ID = 1 }).ToArray();
            aoWork[0].CHANGE_ORDER_ID = aoOrders[1].changeOrderHeader.CHANGE_ORDER_ID; // an approved change order is taken (CCost.ValidateCreateCommitment)
            foreach (Commitment oNew in aoWork)
            {
                Assert.True(oCost.CreateCommitment(oNew) == ReturnCode.Success, Said(oBaton));
            }
            Commitment oWork = aoWork[0];
            // Each tuple gives the order type and the object of its item: type 63 uses the work
            // commitment, type 64 the second budget line item. Neither header names ORDER_ID.
            ChangeOrder[] aoWithout = new[] { (63, oWork.COMMITMENT_ID), (64, aoItems[1].BUDGET_LINEITEM_ID) }.Select(t => new ChangeOrder { PROCESS_ID = 1, changeOrderHeader = new ChangeOrderHeader { CHANGE_ORDER_REF_NO = Unique("CO"), CHANGE_ORDER_TYPE = t.Item1, CHANGE_ORDER_STATUS = (int)CEnumerator.Cost.ChangeOrderStatus.DRAFT, CHANGE_ORDER_DATE = new DateTime(2026, 3, 4) },
                changeOrderDetail = new List<ChangeOrderDetail> { new ChangeOrderDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.ChangeOrderAddItem, OBJECT_ID = t.Item2, QUANTITY = 2, RATE = "30", AMOUNT = 60, CHANGE_ORDER_DTL_REMARKS = "Type " + t.Item1 } } }).ToArray();
            foreach (ChangeOrder oWithout in aoWithout)
            {
                Assert.True(oCost.CreateChangeOrder(oWithout) == ReturnCode.Success, "without ORDER_ID " + Said(oBaton));
                // After the create, the header's ORDER_ID holds the project of the item.
                Assert.Equal(iOrderId, oWithout.changeOrderHeader.ORDER_ID);
            }
            int iWorkItem = aoWithout[0].changeOrderDetail[0].CHANGE_ORDER_DTL_ID.Value;
            // The header is cut down to its id, so this update changes only the item.
            aoWithout[0].changeOrderHeader = new ChangeOrderHeader { CHANGE_ORDER_ID = aoWithout[0].changeOrderHeader.CHANGE_ORDER_ID };
            // 3 at 30 gives 90, checked below as Three:90.
            aoWithout[0].changeOrderDetail = new List<ChangeOrderDetail> { new ChangeOrderDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.ChangeOrderUpdateItem, CHANGE_ORDER_DTL_ID = iWorkItem, OBJECT_ID = oWork.COMMITMENT_ID, QUANTITY = 3, RATE = "30", AMOUNT = 90, CHANGE_ORDER_DTL_REMARKS = "Three" } };
            oBaton.Messages.Clear();
            Assert.True(oCost.UpdateChangeOrder(aoWithout[0]) == ReturnCode.Success, "work order item " + Said(oBaton));
            // The update leaves no message at all, not even a warning.
            Assert.Equal("", Said(oBaton));
            oOrder = oCost.GetChangeOrderDetails(Request(sToken, ("CHANGE_ORDER_ID", (long)aoWithout[0].changeOrderHeader.CHANGE_ORDER_ID.Value)));
            Assert.Equal("Three:90", Assert.Single(oOrder.DataList["CHANGE_ORDER_ITEM_DTL"].Select(r => Field(r, "CHANGE_ORDER_DTL_REMARKS") + ":" + Convert.ToDecimal(Field(r, "AMOUNT")).ToString("0"))));
            // The project now has three orders: the revised one and the two made without ORDER_ID.
            Assert.Equal(3, oCost.GetChangeOrderList(Request(sToken, ("ORDER_ID", (long)iOrderId))).DataList["CHANGE_ORDER_ITEM_DTL"].Count);
            oBaton.Messages.Clear();
            // Type 63 with object id 999999 finds no commitment, which gives the refusal checked
            // next.
            ChangeOrder oUnknown = new ChangeOrder { PROCESS_ID = 1, changeOrderHeader = new ChangeOrderHeader { CHANGE_ORDER_REF_NO = Unique("CO"), CHANGE_ORDER_TYPE = 63, CHANGE_ORDER_STATUS = (int)CEnumerator.Cost.ChangeOrderStatus.DRAFT, CHANGE_ORDER_DATE = new DateTime(2026, 3, 4) },
                changeOrderDetail = new List<ChangeOrderDetail> { new ChangeOrderDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.ChangeOrderAddItem, OBJECT_ID = 999999, QUANTITY = 1, RATE = "1", AMOUNT = 1 } } };
            Assert.NotEqual(ReturnCode.Success, oCost.CreateChangeOrder(oUnknown));
            Assert.Contains("The commitment of the change order was not found.", Said(oBaton));
            // Requests made without ORDER_ID take the project of their first item as well: a work-order request (63) from its commitment, a transfer (64) from its budget line item.
            // An order item may refer to an item of a change request of the order's type: kept on the transfer order (64), refused on the work order (63).
            ChangeRequest oOnWork = new ChangeRequest { PROCESS_ID = 1, changeRequestHeader = new ChangeRequestHeader { CHANGE_REQUEST_REF_NO = Unique("CR"), CHANGE_REQUEST_TYPE = (int)CEnumerator.Cost.ChangeRequestType.NewVessel, CHANGE_REQUEST_STATUS = (int)CEnumerator.Cost.ChangeRequestStatus.DRAFT, CHANGE_REQUEST_DATE = new DateTime(2026, 3, 2) },
                changeRequestDetail = new List<ChangeRequestDetail> { new ChangeRequestDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.CREATE_CHANGE_REQUEST_ITEM, OBJECT_ID = oWork.COMMITMENT_ID, QUANTITY = 1, RATE = "70", AMOUNT = 70 } } };
            // The work-order request names no ORDER_ID either. Its project comes from the
            // commitment of its item.
            Assert.True(oCost.CreateChangeRequest(oOnWork) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(iOrderId, oOnWork.changeRequestHeader.ORDER_ID);
            ChangeRequest oTransfer = new ChangeRequest { PROCESS_ID = 1, changeRequestHeader = new ChangeRequestHeader { CHANGE_REQUEST_REF_NO = Unique("CR"), CHANGE_REQUEST_TYPE = (int)CEnumerator.Cost.ChangeRequestType.EditCost, CHANGE_REQUEST_STATUS = (int)CEnumerator.Cost.ChangeRequestStatus.DRAFT, CHANGE_REQUEST_DATE = new DateTime(2026, 3, 2) },
                changeRequestDetail = new List<ChangeRequestDetail> { new ChangeRequestDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.CREATE_CHANGE_REQUEST_ITEM, OBJECT_ID = aoItems[0].BUDGET_LINEITEM_ID, QUANTITY = 1, RATE = "80", AMOUNT = 80 } } };
            Assert.True(oCost.CreateChangeRequest(oTransfer) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(iOrderId, oTransfer.changeRequestHeader.ORDER_ID);
            // The transfer request's single item id is what both order items below refer to.
            int iRequested = Convert.ToInt32(Field(Assert.Single(oCost.GetChangeRequestDetails(Request(sToken, ("CHANGE_REQUEST_ID", (long)oTransfer.changeRequestHeader.CHANGE_REQUEST_ID.Value))).DataList["CHANGE_REQUEST_ITEM_DTL"]), "CHANGE_REQUEST_DTL_ID"));
            foreach (ChangeOrder oReferring in aoWithout)
            {
                // Each order header is cut to its id before the add. The work order's item goes on
                // the second work commitment, the transfer order's on the first budget line item.
                oReferring.changeOrderHeader = new ChangeOrderHeader { CHANGE_ORDER_ID = oReferring.changeOrderHeader.CHANGE_ORDER_ID };
                oReferring.changeOrderDetail = new List<ChangeOrderDetail> { new ChangeOrderDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.ChangeOrderAddItem, OBJECT_ID = oReferring == aoWithout[0] ? aoWork[1].COMMITMENT_ID : aoItems[0].BUDGET_LINEITEM_ID, QUANTITY = 1, RATE = "80", AMOUNT = 80, CHANGE_ORDER_DTL_REMARKS = "As requested", REFERED_CHANGE_REQUEST_DTL_ID = iRequested } };
            }
            oBaton.Messages.Clear();
            // The transfer order takes the referring item without a message.
            Assert.True(oCost.UpdateChangeOrder(aoWithout[1]) == ReturnCode.Success, "referring item " + Said(oBaton));
            Assert.Equal("", Said(oBaton));
            oOrder = oCost.GetChangeOrderDetails(Request(sToken, ("CHANGE_ORDER_ID", (long)aoWithout[1].changeOrderHeader.CHANGE_ORDER_ID.Value)));
            // The stored item keeps the id of the change request item it refers to.
            Assert.Equal(iRequested, Convert.ToInt32(Field(oOrder.DataList["CHANGE_ORDER_ITEM_DTL"].Single(r => Field(r, "CHANGE_ORDER_DTL_REMARKS").ToString() == "As requested"), "REFERED_CHANGE_REQUEST_DTL_ID")));
            // The work order's return code is not asserted. The refusal is read from the message,
            // and the single stored item shows nothing was added.
            oCost.UpdateChangeOrder(aoWithout[0]);
            Assert.Contains("another type", Said(oBaton));
            Assert.Single(oCost.GetChangeOrderDetails(Request(sToken, ("CHANGE_ORDER_ID", (long)aoWithout[0].changeOrderHeader.CHANGE_ORDER_ID.Value))).DataList["CHANGE_ORDER_ITEM_DTL"]);
        }

        /// <summary>
        /// A change request dated now (today, past midnight) is created, listed and updated with that date, and a change
        /// order dated now is created; a change request dated tomorrow is refused.
        /// </summary>
        [Fact]
        public void ChangeRequestsAndOrdersDatedNowAreTakenAndOneDatedTomorrowIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoItems) = Budgeted(33101);
            CCost oCost = new CCost(ref oBaton);
            // fnDated builds a draft EditCost request with one item of 1 at 50 on the first budget
            // line item, dated as given.
            Func<DateTime, ChangeRequest> fnDated = dDate => new ChangeRequest { PROCESS_ID = 1, changeRequestHeader = new ChangeRequestHeader { ORDER_ID = iOrderId, CHANGE_REQUEST_REF_NO = Unique("CR"), CHANGE_REQUEST_TYPE = (int)CEnumerator.Cost.ChangeRequestType.EditCost, CHANGE_REQUEST_STATUS = (int)CEnumerator.Cost.ChangeRequestStatus.DRAFT, CHANGE_REQUEST_DATE = dDate },
                changeRequestDetail = new List<ChangeRequestDetail> { new ChangeRequestDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.CREATE_CHANGE_REQUEST_ITEM, OBJECT_ID = aoItems[0].BUDGET_LINEITEM_ID, QUANTITY = 1, RATE = "50", AMOUNT = 50 } } };
            // DateTime.Now carries the time of day, so the date check has to accept today past
            // midnight, not only today's date.
            ChangeRequest oNow = fnDated(DateTime.Now);
            Assert.True(oCost.CreateChangeRequest(oNow) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(oNow.changeRequestHeader.CHANGE_REQUEST_REF_NO, Field(Assert.Single(oCost.GetChangeRequestList(Request(sToken, ("ORDER_ID", (long)iOrderId))).DataList["CHANGE_REQUEST_ITEM_DTL"]), "CHANGE_REQUEST_REF_NO").ToString());
            ChangeRequest oUpdate = new ChangeRequest { PROCESS_ID = 1, changeRequestHeader = new ChangeRequestHeader { CHANGE_REQUEST_ID = oNow.changeRequestHeader.CHANGE_REQUEST_ID, CHANGE_REQUEST_TYPE = (int)CEnumerator.Cost.ChangeRequestType.EditCost, CHANGE_REQUEST_REMARKS = "Dated now", CHANGE_REQUEST_DATE = DateTime.Now } };
            // The update also sends DateTime.Now as its date.
            Assert.True(oCost.UpdateChangeRequest(oUpdate) == ReturnCode.Success, Said(oBaton));
            Assert.Equal("Dated now", Field(Assert.Single(oCost.GetChangeRequestDetails(Request(sToken, ("CHANGE_REQUEST_ID", (long)oNow.changeRequestHeader.CHANGE_REQUEST_ID.Value))).DataList["CHANGE_REQUEST_HDR"]), "CHANGE_REQUEST_REMARKS").ToString());
            ChangeOrder oOrder = new ChangeOrder { PROCESS_ID = 1, changeOrderHeader = new ChangeOrderHeader { ORDER_ID = iOrderId, CHANGE_ORDER_REF_NO = Unique("CO"), CHANGE_ORDER_TYPE = 64, CHANGE_ORDER_STATUS = (int)CEnumerator.Cost.ChangeOrderStatus.DRAFT, CHANGE_ORDER_DATE = DateTime.Now },
                changeOrderDetail = new List<ChangeOrderDetail> { new ChangeOrderDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.ChangeOrderAddItem, OBJECT_ID = aoItems[0].BUDGET_LINEITEM_ID, QUANTITY = 1, RATE = "50", AMOUNT = 50 } } };
            Assert.True(oCost.CreateChangeOrder(oOrder) == ReturnCode.Success, Said(oBaton));
            Assert.Equal(oOrder.changeOrderHeader.CHANGE_ORDER_REF_NO, Field(Assert.Single(oCost.GetChangeOrderList(Request(sToken, ("ORDER_ID", (long)iOrderId))).DataList["CHANGE_ORDER_ITEM_DTL"]), "CHANGE_ORDER_REF_NO").ToString());
            oBaton.Messages.Clear();
            // Midnight tomorrow lies after now, so this request is refused.
            Assert.NotEqual(ReturnCode.Success, oCost.CreateChangeRequest(fnDated(DateTime.Today.AddDays(1))));
            // Exactly one message is expected: the future-date sentence and nothing else.
            Assert.Equal(new[] { "The date of the change request lies in the future." }, oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>An order item on another project's budget line item is refused, and nothing of the order is kept.</summary>
        [Fact]
        public void AnOrderItemOnAnotherProjectIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoItems) = Budgeted(69320);
            // A second Budgeted call makes another project with its own budget line items, and its
            // first item serves as the foreign one.
            BudgetLineItem oElsewhere = Budgeted(69321).Item4[0];
            ChangeOrder oOrder = new ChangeOrder { PROCESS_ID = 1, changeOrderHeader = new ChangeOrderHeader { ORDER_ID = iOrderId, CHANGE_ORDER_REF_NO = Unique("CO"), CHANGE_ORDER_TYPE = 64, CHANGE_ORDER_STATUS = (int)CEnumerator.Cost.ChangeOrderStatus.DRAFT, CHANGE_ORDER_DATE = new DateTime(2026, 3, 3) },
                changeOrderDetail = new List<ChangeOrderDetail> { new ChangeOrderDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.ChangeOrderAddItem, OBJECT_ID = oElsewhere.BUDGET_LINEITEM_ID, QUANTITY = 1, RATE = "10", AMOUNT = 10 } } };
            // The header's ORDER_ID is the first project, while the item's budget line item
            // belongs to the second.
            Assert.NotEqual(ReturnCode.Success, new CCost(ref oBaton).CreateChangeOrder(oOrder));
            Assert.Contains("different projects", Said(oBaton));
            // No order item on the foreign budget line item is stored, so nothing of the refused
            // order remained.
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT count(*) FROM COST_CHANGE_ORDER_DTL WHERE OBJECT_ID = {0}::int", oElsewhere.BUDGET_LINEITEM_ID.ToString())));
        }

        /// <summary>A change request item on another project's budget line item is refused, and no item of it is kept.</summary>
        [Fact]
        public void AChangeRequestItemOnAnotherProjectIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoItems) = Budgeted(69322);
            // The foreign budget line item comes from a second project, built through Budgeted.
            BudgetLineItem oElsewhere = Budgeted(69323).Item4[0];
            ChangeRequest oRequest = new ChangeRequest { PROCESS_ID = 1, changeRequestHeader = new ChangeRequestHeader { ORDER_ID = iOrderId, CHANGE_REQUEST_REF_NO = Unique("CR"), CHANGE_REQUEST_TYPE = (int)CEnumerator.Cost.ChangeRequestType.EditCost, CHANGE_REQUEST_STATUS = (int)CEnumerator.Cost.ChangeRequestStatus.DRAFT, CHANGE_REQUEST_DATE = new DateTime(2026, 3, 2) },
                changeRequestDetail = new List<ChangeRequestDetail> { new ChangeRequestDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.CREATE_CHANGE_REQUEST_ITEM, OBJECT_ID = oElsewhere.BUDGET_LINEITEM_ID, QUANTITY = 1, RATE = "10", AMOUNT = 10 } } };
            Assert.NotEqual(ReturnCode.Success, new CCost(ref oBaton).CreateChangeRequest(oRequest));
            Assert.Contains("The items of the change request belong to different projects.", Said(oBaton));
            // No request item on the foreign budget line item is stored.
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT count(*) FROM COST_CHANGE_REQUEST_DTL WHERE OBJECT_ID = {0}::int", oElsewhere.BUDGET_LINEITEM_ID.ToString())));
        }

        /// <summary>
        /// A change request item edited to a quantity of 0 is refused and keeps its stored values; an edit that names no
        /// budget line item (the update keeps the stored one) is taken and read back.
        /// </summary>
        [Fact]
        public void AChangeRequestItemEditedToZeroIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoItems) = Budgeted(69324);
            CCost oCost = new CCost(ref oBaton);
            ChangeRequest oRequest = new ChangeRequest { PROCESS_ID = 1, changeRequestHeader = new ChangeRequestHeader { ORDER_ID = iOrderId, CHANGE_REQUEST_REF_NO = Unique("CR"), CHANGE_REQUEST_TYPE = (int)CEnumerator.Cost.ChangeRequestType.EditCost, CHANGE_REQUEST_STATUS = (int)CEnumerator.Cost.ChangeRequestStatus.DRAFT, CHANGE_REQUEST_DATE = new DateTime(2026, 3, 2) },
                changeRequestDetail = new List<ChangeRequestDetail> { new ChangeRequestDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.CREATE_CHANGE_REQUEST_ITEM, OBJECT_ID = aoItems[0].BUDGET_LINEITEM_ID, QUANTITY = 2, RATE = "50", AMOUNT = 100 } } };
            Assert.True(oCost.CreateChangeRequest(oRequest) == ReturnCode.Success, Said(oBaton));
            // fnItem reads the single item back as quantity:amount, both without decimals.
            Func<string> fnItem = () => { List<BaseDataType> oItem = Assert.Single(oCost.GetChangeRequestDetails(Request(sToken, ("CHANGE_REQUEST_ID", (long)oRequest.changeRequestHeader.CHANGE_REQUEST_ID.Value))).DataList["CHANGE_REQUEST_ITEM_DTL"]);
                return Convert.ToDecimal(Field(oItem, "QUANTITY")).ToString("0") + ":" + Convert.ToDecimal(Field(oItem, "AMOUNT")).ToString("0"); };
            int iItem = Convert.ToInt32(Field(Assert.Single(oCost.GetChangeRequestDetails(Request(sToken, ("CHANGE_REQUEST_ID", (long)oRequest.changeRequestHeader.CHANGE_REQUEST_ID.Value))).DataList["CHANGE_REQUEST_ITEM_DTL"]), "CHANGE_REQUEST_DTL_ID"));
            // fnEdit sends an update of the item with the given quantity at 50, with the amount as
            // quantity × 50. It names no OBJECT_ID.
            Func<decimal, ChangeRequest> fnEdit = dQuantity => new ChangeRequest { PROCESS_ID = 1, changeRequestHeader = new ChangeRequestHeader { CHANGE_REQUEST_ID = oRequest.changeRequestHeader.CHANGE_REQUEST_ID, CHANGE_REQUEST_TYPE = (int)CEnumerator.Cost.ChangeRequestType.EditCost },
                changeRequestDetail = new List<ChangeRequestDetail> { new ChangeRequestDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.UPDATE_CHANGE_REQUEST_ITEM, CHANGE_REQUEST_DTL_ID = iItem, QUANTITY = dQuantity, RATE = "50", AMOUNT = dQuantity * 50 } } };
            oBaton.Messages.Clear();
            // Quantity 0 is refused, and the stored values stay 2:100.
            Assert.NotEqual(ReturnCode.Success, oCost.UpdateChangeRequest(fnEdit(0)));
            Assert.Contains("Give the quantity of the change request item.", Said(oBaton));
            Assert.Equal("2:100", fnItem());
            // Quantity 3 gives 3:150. The stored budget line item is kept, since the edit names
            // none.
            Assert.True(oCost.UpdateChangeRequest(fnEdit(3)) == ReturnCode.Success, Said(oBaton));
            Assert.Equal("3:150", fnItem());
        }

        /// <summary>A change request item whose rate is zero written with decimals ("0.00") is refused, and not kept.</summary>
        [Fact]
        public void AChangeRequestItemOfRateZeroWithDecimalsIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoItems) = Budgeted(69325);
            ChangeRequest oRequest = new ChangeRequest { PROCESS_ID = 1, changeRequestHeader = new ChangeRequestHeader { ORDER_ID = iOrderId, CHANGE_REQUEST_REF_NO = Unique("CR"), CHANGE_REQUEST_TYPE = (int)CEnumerator.Cost.ChangeRequestType.EditCost, CHANGE_REQUEST_STATUS = (int)CEnumerator.Cost.ChangeRequestStatus.DRAFT, CHANGE_REQUEST_DATE = new DateTime(2026, 3, 2) },
                changeRequestDetail = new List<ChangeRequestDetail> { new ChangeRequestDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.CREATE_CHANGE_REQUEST_ITEM, OBJECT_ID = aoItems[0].BUDGET_LINEITEM_ID, QUANTITY = 2, RATE = "0.00", AMOUNT = 100 } } };
            Assert.NotEqual(ReturnCode.Success, new CCost(ref oBaton).CreateChangeRequest(oRequest));
            Assert.Contains("Give the rate of the change request item.", Said(oBaton));
            // No request item on the budget line item exists afterwards, so nothing of the request
            // was kept.
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT count(*) FROM COST_CHANGE_REQUEST_DTL WHERE OBJECT_ID = {0}::int", aoItems[0].BUDGET_LINEITEM_ID.ToString())));
        }

        /// <summary>A change order item edited to a quantity of 0 is refused and keeps its stored values.</summary>
        [Fact]
        public void AChangeOrderItemEditedToZeroIsRefused()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoItems) = Budgeted(69326);
            CCost oCost = new CCost(ref oBaton);
            ChangeOrder oOrder = new ChangeOrder { PROCESS_ID = 1, changeOrderHeader = new ChangeOrderHeader { ORDER_ID = iOrderId, CHANGE_ORDER_REF_NO = Unique("CO"), CHANGE_ORDER_TYPE = 64, CHANGE_ORDER_STATUS = (int)CEnumerator.Cost.ChangeOrderStatus.DRAFT, CHANGE_ORDER_DATE = new DateTime(2026, 3, 3) },
                changeOrderDetail = new List<ChangeOrderDetail> { new ChangeOrderDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.ChangeOrderAddItem, OBJECT_ID = aoItems[0].BUDGET_LINEITEM_ID, QUANTITY = 3, RATE = "40", AMOUNT = 120 } } };
            Assert.True(oCost.CreateChangeOrder(oOrder) == ReturnCode.Success, Said(oBaton));
            // The id written back by the create names the item to edit.
            int iItem = oOrder.changeOrderDetail[0].CHANGE_ORDER_DTL_ID.Value;
            oOrder.changeOrderHeader = new ChangeOrderHeader { CHANGE_ORDER_ID = oOrder.changeOrderHeader.CHANGE_ORDER_ID, CHANGE_ORDER_TYPE = 64 };
            // The existing item is set to quantity 0 and amount 0.
            oOrder.changeOrderDetail = new List<ChangeOrderDetail> { new ChangeOrderDetail { OPERATION_ID = (int)CEnumerator.Cost.Operations.ChangeOrderUpdateItem, CHANGE_ORDER_DTL_ID = iItem, QUANTITY = 0, RATE = "40", AMOUNT = 0 } };
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oCost.UpdateChangeOrder(oOrder));
            Assert.Contains("Give the quantity", Said(oBaton));
            List<BaseDataType> oItem = Assert.Single(oCost.GetChangeOrderDetails(Request(sToken, ("CHANGE_ORDER_ID", (long)oOrder.changeOrderHeader.CHANGE_ORDER_ID.Value))).DataList["CHANGE_ORDER_ITEM_DTL"]);
            // The item still reads 3:120.
            Assert.Equal("3:120", Convert.ToDecimal(Field(oItem, "QUANTITY")).ToString("0") + ":" + Convert.ToDecimal(Field(oItem, "AMOUNT")).ToString("0"));
        }

        /// <summary>
        /// The cash flows of a project's payment terms per month: what its commitments spend, the value of work done on them
        /// (also at each commitment's rate) and what of it is not yet invoiced, and the terms behind one month; a range with only
        /// its start is refused.
        /// </summary>
        [Fact]
        public void CashFlowsOfAProjectSumItsPaymentTermsPerMonth()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoItems) = Budgeted(60700);
            CCost oCost = new CCost(ref oBaton);
            // Totals of 600 and 1200 with conversion rates 1 and 2, one commitment per budget line
            // item and so per cost code.
            Commitment[] aoCommitments = aoItems.Select((b, i) => new Commitment { PROCESS_ID = i + 1, CATEGORY_ID = 2, BUDGET_LINEITEM_ID = b.BUDGET_LINEITEM_ID, COMMITMENT_REF_NO = Unique("CM"), COMMITMENT_TYPE = 1, COMMITMENT_DATE = new DateTime(2026, 2, 2), PAYMENT_DAYS = 30, TOTAL_AMOUNT = (600 * (i + 1)).ToString(), CURRENCY_ID = 1, CONVERSION_RATE = (i + 1).ToString() }).ToArray();
            foreach (Commitment oCommitment in aoCommitments)
            {
                Assert.True(oCost.CreateCommitment(oCommitment) == ReturnCode.Success, Said(oBaton));
            }
            // One term on each commitment, certified in April and spent in May; 200 of the second is invoiced.
            PaymentTerm[] aoTerms = aoCommitments.Select((c, i) => new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { OBJECT_ID = c.COMMITMENT_ID, OBJECT_TYPE = (int)CEnumerator.Objects.COST_COMMITMENT, PAYMENT_TERM_DESC = "All of " + c.COMMITMENT_REF_NO, PAYMENT_PERCENTAGE = 100, CERT_PLAN_START_DATE = new DateTime(2026, 4, 1), CERT_PLAN_FINISH_DATE = new DateTime(2026, 4, 20 + i), CERT_PLAN_AMOUNT = 600 * (i + 1), SPENT_PLAN_DATE = new DateTime(2026, 5, 15), SPENT_ACTUAL_DATE = new DateTime(2026, 5, 20), SPENT_AMOUNT = 100 } }).ToArray();
            foreach (PaymentTerm oTerm in aoTerms)
            {
                Assert.True(oCost.CreatePaymentTerms(oTerm) == ReturnCode.Success, "term " + Said(oBaton));
            }
            // The invoice of 200 is tied to the second term, and the receivable figures below
            // subtract it.
            Assert.True(oCost.CreateCommitmentInvoice(new CommitmentInvoice { PROCESS_ID = 1, invoiceHeader = new InvoiceHeader { COMMITMENT_ID = aoCommitments[1].COMMITMENT_ID, PAYMENT_TERM_ID = aoTerms[1].paymentTermDetail.PAYMENT_TERM_ID, INVOICE_REF_NO = Unique("INV"), INVOICE_DESC = "Part of the rebar", INVOICE_DATE = new DateTime(2026, 4, 22), INVOICE_AMOUNT = 200, CONVERSION_RATE = 1 } }) == ReturnCode.Success, "invoice " + Said(oBaton));
            (string, object)[] aoApril = { ("ORDER_ID", (long)iOrderId), ("FROM_DATE", new DateTime(2026, 4, 1)), ("TO_DATE", new DateTime(2026, 4, 30)), ("DISTRIBUTION_INTERVAL", 1L) };
            // Planned asserts a DataResponse with a single row in the named table and returns that
            // row's PLANNED_AMOUNT.
            decimal Planned(DataResponse oFlow, string sTable) => Convert.ToDecimal(Field(Assert.Single(Assert.IsType<DataResponse>(oFlow).DataList[sTable]), "PLANNED_AMOUNT"));
            // Both terms have their spent plan in May: 600 + 1200 = 1800.
            Assert.Equal(1800m, Planned(oCost.GetSpentCashflow(Request(sToken, ("ORDER_ID", (long)iOrderId), ("FROM_DATE", new DateTime(2026, 5, 1)), ("TO_DATE", new DateTime(2026, 5, 31)), ("DISTRIBUTION_INTERVAL", 1L))), "CASHFLOW_SPENT"));
            // The budget cash flow sets the budget's time distribution (ManageBudgetLineItemDistribution) beside what was spent.
            Assert.True(oCost.ManageBudgetLineItemDistribution(new BudgetDistribution { PROCESS_ID = 1, budgetDistributionHeader = new BudgetDistributionHeader { OPERATION_ID = 0, BUDGET_LINEITEM_ID = aoItems[0].BUDGET_LINEITEM_ID, BUDGET_DISTRIBUTION = 1, BUDGET_DISTRIBUTION_MODE = 1, BUDGET_LOADING_TYPE = 1, BUDGET_ALPHA_VALUE = 2, BUDGET_BETA_VALUE = 2, BUDGET_WEEK_START = 1, BUDGET_MONTH_MODE = 1, BUDGET_DISTRIBUTED = 1, BUDGET_DISTRIBUTION_INTERVAL = 1 },
                budgetDistributionDetails = new List<BudgetDistributionDetail> { new BudgetDistributionDetail { OPERATION_ID = 0, SL_NO = 1, BUDGET_DIST_DATE = new DateTime(2026, 5, 10), BUDGET_DIST_AMOUNT = 700, DISTRIBUTION_RULE_ID = 1 } } }) == ReturnCode.Success, "distribution " + Said(oBaton));
            DataResponse oBudgetFlow = oCost.GetBudgetCashflow(Request(sToken, ("ORDER_ID", (long)iOrderId), ("FROM_DATE", new DateTime(2026, 5, 1)), ("TO_DATE", new DateTime(2026, 5, 31)), ("DISTRIBUTION_INTERVAL", 1L)));
            Assert.True(oBudgetFlow?.DataList != null, "budget " + Said(oBaton));
            // One May row: a budget of 700 from that distribution, and an actual 200 from the two
            // spends of 100.
            Assert.Equal("700:200", string.Join(",", oBudgetFlow.DataList["CASHFLOW_BUDGET"].Select(r => Convert.ToDecimal(Field(r, "BUDGET_AMOUNT")).ToString("0") + ":" + Convert.ToDecimal(Field(r, "ACTUAL_AMOUNT")).ToString("0"))));
            // Behind May for the first cost code: its budget line item's distribution row and what its commitment spent; the date is needed.
            (string, object)[] aoBudgetMay = { ("COST_CODE_ID", (long)aoItems[0].COST_CODE_ID.Value), ("ORDER_ID", (long)iOrderId), ("DATE", new DateTime(2026, 5, 15)), ("DISTRIBUTION_INTERVAL", 1L) };
            DataResponse oBudgetMay = oCost.GetBudgetCashFlowDetails(Request(sToken, aoBudgetMay));
            Assert.True(oBudgetMay?.DataList != null, "budget details " + Said(oBaton));
            // For the first cost code there are two rows: its distribution row, 700:0, and its
            // commitment's spend, 0:100.
            Assert.Equal("700:0,0:100", string.Join(",", oBudgetMay.DataList["CASHFLOW_BUDGET"].Select(r => Convert.ToDecimal(Field(r, "BUDGET_AMOUNT")).ToString("0") + ":" + Convert.ToDecimal(Field(r, "ACTUAL_AMOUNT")).ToString("0"))));
            oBaton.Messages.Clear();
            // Take(2) keeps only cost code and project, dropping DATE and the interval, so the
            // details are refused.
            Assert.Null(oCost.GetBudgetCashFlowDetails(Request(sToken, aoBudgetMay.Take(2).ToArray()))?.DataList);
            Assert.Contains("date of the period", Said(oBaton));
            // April holds both certificate plans: 600 + 1200 = 1800.
            Assert.Equal(1800m, Planned(oCost.GetVOWDCashFlow(Request(sToken, aoApril)), "CASHFLOW_VOWD"));
            // Each plan is converted at its commitment's rate: 600 × 1 + 1200 × 2 = 3000.
            Assert.Equal(3000m, Planned(oCost.GetVOWDConvertedCashFlow(Request(sToken, aoApril)), "CASHFLOW_VOWD_CONVERTED"));
            // Receivable leaves out what is invoiced: 1800 − 200 = 1600.
            Assert.Equal(1600m, Planned(oCost.GetVOWDReceivableCashFlow(Request(sToken, aoApril)), "CASHFLOW_VOWD"));

            // The terms behind April for the second cost code: the second commitment's.
            (string, object)[] aoMonth(int iCostCode) => new (string, object)[] { ("COST_CODE_ID", (long)iCostCode), ("ORDER_ID", (long)iOrderId), ("DATE", new DateTime(2026, 4, 15)), ("DISTRIBUTION_INTERVAL", 1L) };
            // The second cost code holds only the second term, so 1200. Converted it is 1200 × 2 =
            // 2400, and receivable it is 1200 − 200 = 1000.
            Assert.Equal(1200m, Planned(oCost.GetVOWDCashFlowDetails(Request(sToken, aoMonth(aoItems[1].COST_CODE_ID.Value))), "VOWD_CASHFLOW_DETAILS"));
            Assert.Equal(2400m, Planned(oCost.GetVOWDConvertedCashFlowDetails(Request(sToken, aoMonth(aoItems[1].COST_CODE_ID.Value))), "CASHFLOW_DETAILS"));
            Assert.Equal(1000m, Planned(oCost.GetVOWDReceivableCashFlowDetails(Request(sToken, aoMonth(aoItems[1].COST_CODE_ID.Value))), "VOWD_CASHFLOW_DETAILS"));
            // The terms behind May (their SPENT dates), spent and paid, for the second cost code; the payment details need the period's date.
            (string, object)[] aoMay = { ("COST_CODE_ID", (long)aoItems[1].COST_CODE_ID.Value), ("ORDER_ID", (long)iOrderId), ("DATE", new DateTime(2026, 5, 15)), ("DISTRIBUTION_INTERVAL", 1L) };
            // The spent and payment details for May both give the second term's 1200.
            Assert.Equal(1200m, Planned(oCost.GetSpentCashFlowDetails(Request(sToken, aoMay)), "CASHFLOW_DETAILS"));
            Assert.Equal(1200m, Planned(oCost.GetPaymentCashFlowDetails(Request(sToken, aoMay)), "CASHFLOW_DETAILS"));
            oBaton.Messages.Clear();
            Assert.Null(oCost.GetPaymentCashFlowDetails(Request(sToken, aoMay.Take(2).ToArray()))?.DataList);
            Assert.Contains("date of the period", Said(oBaton));
            // The return value is not asserted. The message shows the receivable details ask for
            // the date as well.
            oCost.GetVOWDReceivableCashFlowDetails(Request(sToken, aoMay.Take(2).ToArray()));
            Assert.Contains("date of the period for the receivable cash flow details", Said(oBaton));

            oBaton.Messages.Clear();
            // A range with FROM_DATE but no TO_DATE is refused.
            Assert.Null(oCost.GetVOWDCashFlow(Request(sToken, ("ORDER_ID", (long)iOrderId), ("FROM_DATE", new DateTime(2026, 4, 1))))?.DataList);
            Assert.Contains("from and to", Said(oBaton));
        }

        /// <summary>
        /// RemoveCommitment refuses a commitment on BOQ items while a non-conformance is raised on a joint measurement sheet of
        /// those items, and otherwise removes it: its sheets lose it, its BOQ items go back from committed (2) to added (0). UpdateCommitment
        /// refuses a change to a BOQ row measured on a sheet, and updates and removes the other rows.
        /// </summary>
        [Fact]
        public void ACommitmentWithNonConformancesOnItsSheetsIsNotRemoved()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoBudget) = Budgeted(63400);
            // The BOQ items through ManageOrderSpecialisation and ManageBOQ, the sheet through ManageJMS.
            GrantOnNode(oBaton, Convert.ToInt32(Scalar("SELECT GENO_KEY FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iOrderId.ToString())), "ADMIN", (int)CEnumerator.Project.Security.nCreateBOQ, (int)CEnumerator.Project.Security.isJMSCreate);
            // Specialised makes an order specialisation for the project. Its BOQ header's id goes
            // to Components, which returns two BOQ item ids.
            int[] aiItems = BillOfQuantityTests.Components(oBaton, Convert.ToInt32(Scalar("SELECT BOQ_ID FROM BOQ_HDR WHERE ORDER_SPECIALISATION_ID = {0}::int", BillOfQuantityTests.Specialised(oBaton, iOrderId, 63400).ToString())), 2);
            CCost oCost = new CCost(ref oBaton);
            Commitment oCommitment = new Commitment { PROCESS_ID = 1, CATEGORY_ID = 2, BUDGET_LINEITEM_ID = aoBudget[0].BUDGET_LINEITEM_ID, COMMITMENT_REF_NO = Unique("CM50"), COMMITMENT_DESCRIPTION = "Measured works", COMMITMENT_TYPE = 1, COMMITMENT_DATE = new DateTime(2026, 2, 2), PAYMENT_DAYS = 30, TOTAL_AMOUNT = "2000", CURRENCY_ID = 1,
                CommitmentBOQ = aiItems.Select(i => new CommitmentBOQ { OPERATION_ID = (int)CEnumerator.Cost.CommitmentOperation.NEW, BOQ_ITEM_ID = i, QUANTITY = "10", RATE = "100" }).ToList() };
            Assert.True(oCost.CreateCommitment(oCommitment) == ReturnCode.Success, Said(oBaton));
            // A sheet on the commitment's first line referring to a non-conformance (test data: the NCR module is another job).
            string sLine = Scalar("SELECT COMMITMENT_BOQ_ID FROM COST_COMMITMENT_BOQ WHERE BOQ_ITEM_ID = {0}::int", aiItems[0].ToString()).ToString();
            // The NCR takes the next free id, never below 63400.
            string sNCR = Scalar("INSERT INTO NCR_HDR (NCR_ID, ORDER_ID, NCR_REF_NO) SELECT greatest(coalesce(max(NCR_ID), 0) + 1, 63400), {0}::int, 'NCR-634' FROM NCR_HDR RETURNING NCR_ID", iOrderId.ToString()).ToString();
            JMS oSheet = new JMS { jmsDetails = new JmsDetails { OPERATION_ID = (int)CEnumerator.Operation.ADD, ORDER_ID = iOrderId, COMMITMENT_ID = oCommitment.COMMITMENT_ID, JMS_REF_NO = "JMS-634", JMS_DESCRIPTION = "Measured" },
                jmsItems = new List<JMSItems> { new JMSItems { OPERATION_ID = (int)CEnumerator.Operation.ADD, COMMITMENT_BOQ_ID = int.Parse(sLine), ITEM_SLNO = 1, WORK_DESCRIPTION = "Line 1", SUBMITTED_QTY = 1,
                    JMSReferences = new List<JMSReference> { new JMSReference { OPERATION_ID = (int)CEnumerator.Operation.ADD, OBJECT_ID = int.Parse(sNCR), OBJECT_TYPE = 383 } } } } };
            Assert.True(new CJointMeasurementSheet(ref oBaton).ManageJMS(oSheet) == ReturnCode.Success, Said(oBaton));
            // The sheet's id and its line's id are kept for the later sheet edit and for the check
            // of the sheet's COMMITMENT_ID.
            string sSheet = oSheet.jmsDetails.JMS_ID.ToString(), sSheetLine = Scalar("SELECT JMS_ITEM_ID FROM JMS_DTL WHERE JMS_ID = {0}::int", sSheet).ToString();

            // UpdateCommitment: a changed BOQ row measured on the sheet is refused, naming the sheet; the other row is
            // updated (operation 24), then removed (25), and its BOQ item goes back to added (0).
            int iOtherLine = Convert.ToInt32(Scalar("SELECT COMMITMENT_BOQ_ID FROM COST_COMMITMENT_BOQ WHERE BOQ_ITEM_ID = {0}::int", aiItems[1].ToString()));
            oBaton.Messages.Clear();
            // Changing the measured line to 12 is refused.
            oCommitment.CommitmentBOQ = new List<CommitmentBOQ> { new CommitmentBOQ { OPERATION_ID = 24, COMMITMENT_BOQ_ID = int.Parse(sLine), QUANTITY = "12" } };
            Assert.NotEqual(ReturnCode.Success, oCost.UpdateCommitment(oCommitment));
            Assert.Contains("measured on the joint measurement sheets", Said(oBaton));
            // The refusal is a single message whose one sub-object names the sheet, JMS-634.
            Assert.Equal("JMS-634", Assert.Single(oBaton.Messages.Single().SubObjects).SubObjectDesc);
            oBaton.Messages.Clear();
            oCommitment.CommitmentBOQ = new List<CommitmentBOQ> { new CommitmentBOQ { OPERATION_ID = 24, COMMITMENT_BOQ_ID = iOtherLine, QUANTITY = "12" } };
            Assert.True(oCost.UpdateCommitment(oCommitment) == ReturnCode.Success, Said(oBaton));
            // The unmeasured line now holds 12.
            Assert.Equal(12m, Convert.ToDecimal(Scalar("SELECT QUANTITY FROM COST_COMMITMENT_BOQ WHERE COMMITMENT_BOQ_ID = {0}::int", iOtherLine.ToString())));
            oCommitment.CommitmentBOQ = new List<CommitmentBOQ> { new CommitmentBOQ { OPERATION_ID = 25, COMMITMENT_BOQ_ID = iOtherLine } };
            Assert.True(oCost.UpdateCommitment(oCommitment) == ReturnCode.Success, Said(oBaton));
            // The commitment stays listed after one of its lines is removed.
            Assert.Single(oCost.GetCommitmentList(Request(sToken, ("ORDER_ID", (long)iOrderId))).DataList["COMMITMENT_LISTS"]);
            // GetCommitmentDetails reads commitments of a tender only (its rule: a tender is put on by hand, test data): the header, the one BOQ row left, the amounts; one without the commitment is refused.
            Scalar("UPDATE COST_COMMITMENT SET TENDER_ID = 63400 WHERE COMMITMENT_ID = {0}::int RETURNING TENDER_ID", oCommitment.COMMITMENT_ID.ToString());
            DataResponse oDetails = oCost.GetCommitmentDetails(Request(sToken, ("COMMITMENT_ID", (long)oCommitment.COMMITMENT_ID.Value)));
            Assert.True(oDetails?.DataList != null, "details " + Said(oBaton));
            Assert.Equal(oCommitment.COMMITMENT_REF_NO, Field(Assert.Single(oDetails.DataList["COMMITMENT_DETAILS"]), "COMMITMENT_REF_NO").ToString());
            Assert.Equal(aiItems[0], Convert.ToInt32(Field(Assert.Single(oDetails.DataList["BOQ_DETAILS"]), "BOQ_ITEM_ID")));
            // BALANCE_AMOUNT still reads the total of 2000, since nothing is invoiced.
            Assert.Equal(2000m, Convert.ToDecimal(Field(Assert.Single(oDetails.DataList["CALCULATED_COMMITMENT_AMOUNT"]), "BALANCE_AMOUNT")));
            oBaton.Messages.Clear();
            // The return value is not asserted. Only the message asking for the commitment is
            // checked.
            oCost.GetCommitmentDetails(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            Assert.Contains("Give the commitment", Said(oBaton));
            Scalar("UPDATE COST_COMMITMENT SET TENDER_ID = NULL WHERE COMMITMENT_ID = {0}::int RETURNING COMMITMENT_ID", oCommitment.COMMITMENT_ID.ToString());
            // Ordered by id: the first BOQ item, still on the commitment, reads 2, and the item of
            // the removed line reads 0.
            Assert.Equal(new[] { 2, 0 }, Query("SELECT BOQ_ITEM_STATUS FROM BOQ_ITEM_DTL WHERE BOQ_ITEM_ID IN ({0}::int, {1}::int) ORDER BY BOQ_ITEM_ID", aiItems[0].ToString(), aiItems[1].ToString()).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])));

            oBaton.Messages.Clear();
            // The removal request carries only the commitment id and its BOQ items.
            Commitment oRemove = new Commitment { COMMITMENT_ID = oCommitment.COMMITMENT_ID, CommitmentBOQ = aiItems.Select(i => new CommitmentBOQ { OPERATION_ID = (int)CEnumerator.Operations.INSERT, BOQ_ITEM_ID = i }).ToList() };
            Assert.NotEqual(ReturnCode.Success, oCost.RemoveCommitment(oRemove));
            // While the sheet line refers to the NCR, the removal fails. Its single message names
            // the sheet, and the first item stays committed.
            Assert.Contains("non-conformances", Said(oBaton));
            Assert.Equal("JMS-634", Assert.Single(oBaton.Messages.Single().SubObjects).SubObjectDesc);
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT BOQ_ITEM_STATUS FROM BOQ_ITEM_DTL WHERE BOQ_ITEM_ID = {0}::int", aiItems[0].ToString())));
            // The committed BOQ item is not removed from its BOQ (ManageBOQ delete).
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.BillOfQuantity, "ADMIN", (int)CEnumerator.Masters.Security.Delete);
            oBaton.Messages.Clear();
            // Deleting the BOQ item is refused while the item is committed.
            Assert.NotEqual(ReturnCode.Success, new CBillOfQuantity(ref oBaton).ManageBOQ(new Wrench_DataContract.BillOfQuantity.BOQItem { PROCESS_ID = 1, boqItemDetails = new Wrench_DataContract.BillOfQuantity.BOQItemBoqItemDetails { OPERATION_ID = 2, BOQ_ITEM_ID = aiItems[0] } }));
            Assert.Contains("The component is in use and cannot be removed.", Said(oBaton));

            // The sheet's line no longer refers to the non-conformance (ManageJMS edits the line, the edit right on the project's node).
            GrantOnNode(oBaton, Convert.ToInt32(Scalar("SELECT GENO_KEY FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iOrderId.ToString())), "ADMIN", (int)CEnumerator.Project.Security.EditJointMeasurementSheet, (int)CEnumerator.Project.Security.ViewJointMeasurementSheet);
            // Header and item operations are both set to EDIT in one chained assignment. The
            // reference is then set to DELETE.
            oSheet.jmsDetails.OPERATION_ID = oSheet.jmsItems[0].OPERATION_ID = (int)CEnumerator.Operation.EDIT;
            oSheet.jmsItems[0].JMS_ITEM_ID = int.Parse(sSheetLine);
            oSheet.jmsItems[0].JMSReferences[0].OPERATION_ID = (int)CEnumerator.Operation.DELETE;
            oBaton.Messages.Clear();
            Assert.True(new CJointMeasurementSheet(ref oBaton).ManageJMS(oSheet) == ReturnCode.Success, Said(oBaton));
            // With no NCR reference left, the removal succeeds.
            Assert.True(oCost.RemoveCommitment(oRemove) == ReturnCode.Success, Said(oBaton));
            Assert.Empty(oCost.GetCommitmentList(Request(sToken, ("ORDER_ID", (long)iOrderId))).DataList["COMMITMENT_LISTS"]);
            // Both BOQ items are back to 0.
            Assert.Equal(new[] { 0, 0 }, Query("SELECT BOQ_ITEM_STATUS FROM BOQ_ITEM_DTL WHERE BOQ_ITEM_ID IN ({0}::int, {1}::int) ORDER BY BOQ_ITEM_ID", aiItems[0].ToString(), aiItems[1].ToString()).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])));
            // The sheet's COMMITMENT_ID is now NULL, which comes back as DBNull.
            Assert.True(Scalar("SELECT COMMITMENT_ID FROM JMS_HDR WHERE JMS_ID = {0}::int", sSheet) is DBNull);
        }

        /// <summary>An invoice update that adds a file of the type the create takes for files checks it: a file that is not stored is refused.</summary>
        [Fact]
        public void AnInvoiceUpdateChecksAnAddedFile()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoItems) = Budgeted(67663);
            CCost oCost = new CCost(ref oBaton);
            Commitment oCommitment = new Commitment { PROCESS_ID = 1, CATEGORY_ID = 2, BUDGET_LINEITEM_ID = aoItems[0].BUDGET_LINEITEM_ID, COMMITMENT_REF_NO = Unique("CM"), COMMITMENT_DESCRIPTION = "Invoiced", COMMITMENT_TYPE = 1, COMMITMENT_DATE = new DateTime(2026, 2, 2), PAYMENT_DAYS = 30, TOTAL_AMOUNT = "1000", CURRENCY_ID = 1 };
            Assert.True(oCost.CreateCommitment(oCommitment) == ReturnCode.Success, Said(oBaton));
            // An invoice of 50 with no payment status, so it stays open for the update below.
            CommitmentInvoice oInvoice = new CommitmentInvoice { PROCESS_ID = 1, invoiceHeader = new InvoiceHeader { COMMITMENT_ID = oCommitment.COMMITMENT_ID, INVOICE_REF_NO = Unique("INV"), INVOICE_DESC = "Open invoice", INVOICE_DATE = new DateTime(2026, 5, 21), INVOICE_AMOUNT = 50, CONVERSION_RATE = 1 } };
            Assert.True(oCost.CreateCommitmentInvoice(oInvoice) == ReturnCode.Success, Said(oBaton));
            int iInvoice = Convert.ToInt32(Field(oCost.GetCommitmentInvoiceList(Request(sToken, ("ORDER_ID", (long)iOrderId))).DataList["COMMITMENT_INVOICE_LIST"].Single(r => Field(r, "INVOICE_REF_NO").ToString() == oInvoice.invoiceHeader.INVOICE_REF_NO), "INVOICE_ID"));
            oBaton.Messages.Clear();
            // The attachment uses the Attachments document object type with an id that gives the
            // file-not-found refusal.
            Assert.NotEqual(ReturnCode.Success, oCost.UpdateCommitmentInvoice(new CommitmentInvoice { PROCESS_ID = 1, invoiceHeader = new InvoiceHeader { INVOICE_ID = iInvoice }, invoiceAttachments = new List<InvoiceAttachment> { new InvoiceAttachment { OPERATION_ID = (int)CEnumerator.Operations.Add, INVOICE_ID = iInvoice, OBJECT_TYPE = (int)CEnumerator.DocumentObjectType.Attachments, OBJECT_ID = 2147000001, INVOICE_ATTACHMENTS_REMARKS = "Delivery note" } } }));
            Assert.Contains("The attached file was not found.", Said(oBaton));
        }

        /// <summary>
        /// ManageCommitmentPaymentTermDistribution spreads a term on its plan (PAYMENT_DISTRIBUTION 0) from the shares that give a plan
        /// date and amount, passing over one that gives only a forecast or no plan amount; on its forecast (1) the other way round; in the
        /// default mode (PAYMENT_DISTRIBUTION_MODE 1) a share that gives only a forecast is kept as a forecast.
        /// </summary>
        [Fact]
        public void ASpreadTermTakesTheSharesOfItsDistributionAndPassesOverTheOthers()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoItems) = Budgeted(89531);
            CCost oCost = new CCost(ref oBaton);
            Commitment oCommitment = new Commitment { PROCESS_ID = 1, CATEGORY_ID = 2, BUDGET_LINEITEM_ID = aoItems[0].BUDGET_LINEITEM_ID, COMMITMENT_REF_NO = Unique("CM"), COMMITMENT_DESCRIPTION = "Spread", COMMITMENT_TYPE = 1, COMMITMENT_DATE = new DateTime(2026, 2, 2), PAYMENT_DAYS = 30, TOTAL_AMOUNT = "1000", CURRENCY_ID = 1 };
            Assert.True(oCost.CreateCommitment(oCommitment) == ReturnCode.Success, Said(oBaton));
            // The shares fall on the 28th of April, May and June.
            DateTime dApril = new DateTime(2026, 4, 28), dMay = new DateTime(2026, 5, 28), dJune = new DateTime(2026, 6, 28);
            // Each case gives the distribution (0 plan, 1 forecast), the mode, the shares, and the
            // expected sums of plan and forecast. In case 0/2, the plan share of 100 is kept and
            // the other two are passed over, giving 100 and 0. Case 1/2 mirrors it, giving 0 and
            // 100. In case 0/1, the forecast-only share of 50 is kept as well, giving 100 and 50.
            foreach ((int iDistribution, int iMode, PaymentTermDetail[] aoShares, decimal dPlan, decimal dForecast) in new[]
            {
                (0, 2, new[] { new PaymentTermDetail { CERT_PLAN_FINISH_DATE = dApril, CERT_PLAN_AMOUNT = 100 }, new PaymentTermDetail { CERT_FORECAST_FINISH_DATE = dMay, CERT_FORECAST_AMOUNT = 50 }, new PaymentTermDetail { CERT_PLAN_FINISH_DATE = dJune } }, 100m, 0m),
                (1, 2, new[] { new PaymentTermDetail { CERT_FORECAST_FINISH_DATE = dApril, CERT_FORECAST_AMOUNT = 100 }, new PaymentTermDetail { CERT_PLAN_FINISH_DATE = dMay, CERT_PLAN_AMOUNT = 50 }, new PaymentTermDetail { CERT_FORECAST_FINISH_DATE = dJune } }, 0m, 100m),
                (0, 1, new[] { new PaymentTermDetail { CERT_PLAN_FINISH_DATE = dApril, CERT_PLAN_AMOUNT = 100 }, new PaymentTermDetail { CERT_FORECAST_FINISH_DATE = dMay, CERT_FORECAST_AMOUNT = 50 } }, 100m, 50m),
            })
            {
                // Each case gets its own term of 10 percent with a plan of 100 on the same
                // commitment. Its shares are told apart from other cases by their parent id.
                PaymentTerm oTerm = new PaymentTerm { PROCESS_ID = 1, paymentTermDetail = new PaymentTermDetail { OBJECT_ID = oCommitment.COMMITMENT_ID, OBJECT_TYPE = (int)CEnumerator.Objects.COST_COMMITMENT, PAYMENT_TERM_DESC = "Spread " + iDistribution + iMode, PAYMENT_PERCENTAGE = 10, CERT_PLAN_START_DATE = new DateTime(2026, 4, 1), CERT_PLAN_FINISH_DATE = new DateTime(2026, 6, 30), CERT_PLAN_AMOUNT = 100 },
                    paymentTermDistributionHeader = new PaymentTermDistributionHeader { PAYMENT_DISTRIBUTION = iDistribution, PAYMENT_DISTRIBUTION_MODE = iMode } };
                Assert.True(oCost.CreatePaymentTerms(oTerm) == ReturnCode.Success, Said(oBaton));
                oBaton.Messages.Clear();
                // Each share is tied to this case's term through PARENT_PAYMENT_TERM_ID and gets
                // PROCESS_ID i + 1. The return value is not checked, only the stored shares.
                oCost.ManageCommitmentPaymentTermDistribution(new PaymentTermsRequest { Token = sToken, paymentTerms = aoShares.Select((d, i) => { d.PARENT_PAYMENT_TERM_ID = oTerm.paymentTermDetail.PAYMENT_TERM_ID; return new PaymentTerm { PROCESS_ID = i + 1, paymentTermDetail = d }; }).ToList() });
                List<List<BaseDataType>> oShares = oCost.GetPaymentTerms(Request(sToken, ("OBJECT_ID", (long)oCommitment.COMMITMENT_ID.Value), ("OBJECT_TYPE", (long)CEnumerator.PaymentTermType.CONTRACTS))).DataList["PAYMENT_TERMS"]
                    .Where(r => Convert.ToString(Field(r, "PARENT_PAYMENT_TERM_ID")) == oTerm.paymentTermDetail.PAYMENT_TERM_ID.ToString()).ToList();
                // A DBNull field becomes null, which Convert.ToDecimal reads as 0, so missing
                // amounts add nothing to the sums. The failure text names the case as
                // distribution/mode.
                Assert.True(new[] { dPlan, dForecast }.SequenceEqual(new[] { "CERT_PLAN_AMOUNT", "CERT_FORECAST_AMOUNT" }.Select(f => oShares.Sum(r => Convert.ToDecimal(Field(r, f) is DBNull ? null : Field(r, f))))), iDistribution + "/" + iMode + ": " + Said(oBaton));
            }
        }
    }
}
