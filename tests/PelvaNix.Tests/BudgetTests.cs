/*
 * Runs CCost end to end against a live session. Each test gets a project, creates data through
 * CCost and the master gateway, then reads it back through CCost's Get methods and checks rows of
 * named DataList tables. The calls share one CBaton, whose Messages collect across calls, so they
 * are cleared before calls whose messages are checked. Ids that create calls write back into their
 * request objects, such as COST_CODE_ID and BUDGET_LINEITEM_ID, feed later requests. The steps
 * therefore depend on their order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Cost;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Budget line items: CCost behind the licence check, on a session from TestSession.Open.</summary>
    public class BudgetTests
    {
        /// <summary>
        /// Two budget line items created on a project, with cost codes made by CreateCostCode, are read back through
        /// GetBudgetLineItemList/Details and GetBudget; one is updated, a number used twice on the project is refused,
        /// and a removed line item leaves the list.
        /// </summary>
        [Fact]
        public void BudgetLineItemsOfAProjectAreListedUpdatedAndRemovedAndADuplicateNumberIsRefused()
        {
            // ManageLogin must succeed with this token before any business class is built on the
            // baton; bIdle is passed by ref and not read afterwards.
            string sToken = Open(26000);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            // The order id returned here keys every later request of this test, whether as
            // ORDER_ID or on the line items and baselines.
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(26000, oBaton), Unique("P49"));
            CostCodeMaster oCivil = new CostCodeMaster { PROCESS_ID = 1, COST_CODE = Unique("CC49"), COST_CODE_DESCRIPTION = "Civil works" };
            CostCodeMaster oSteel = new CostCodeMaster { PROCESS_ID = 2, COST_CODE = Unique("CC49"), COST_CODE_DESCRIPTION = "Steel" };
            // CreateCostCode writes each code's COST_CODE_ID back into oCivil and oSteel, which
            // the type link and the line items below read; the steel code is never linked to the
            // project type.
            AssertSucceeded(new GateWay.CMaster().CreateCostCode(new CostCodeMasterRequest { Token = sToken, costCodeMasters = new List<CostCodeMaster> { oCivil, oSteel } }));
            // The project is of a project type that the civil cost code is linked with: GetProjectCostCodes gives it.
            int iType = ProjectTests.ProjectType(oBaton, Unique("Type"));
            CProjects oProjects = new CProjects(ref oBaton);
            System.Data.DataSet oTypes = ProjectTests.ProjectInput(oProjects.GetSchemaManageProjectTypes(), iOrderId);
            oTypes.Tables["ADD_ORDER_TYPE"].Rows.Add(1, "Main", iType, "Site");
            Assert.True(oProjects.ManageProjectTypes(oTypes) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Only the civil code is linked, so GetProjectCostCodes below returns exactly one row,
            // the civil code; the OPERATION_ID and APPLY_TO_CHILDS values are passed as they
            // stand.
            AssertSucceeded(new GateWay.CMaster().ManageCostCodeOrderTypeLink(new CostCodeOrderTypeLinkRequest { Token = sToken, costCodeOrderTypeLink = new List<CostCodeOrderTypeLink> { new CostCodeOrderTypeLink { PROCESS_ID = 1, COST_CODE_ID = oCivil.COST_CODE_ID, APPLY_TO_CHILDS = 0, costCodeOrderTypes = new List<CostCodeOrderType> { new CostCodeOrderType { ORDER_TYPE_ID = iType, OPERATION_ID = 0 } } } } }));

            // CreateBudgetLineItem checks the Edit right on cost objects at the master level: ADMIN is given it.
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.COST, "ADMIN", (int)CEnumerator.Masters.Security.Edit);

            // CCost is built on the same baton, so its messages join those already collected; a
            // failed assert shows them joined with " | ".
            CCost oCost = new CCost(ref oBaton);
            DataResponse oCodes = oCost.GetProjectCostCodes(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            Assert.Equal(oCivil.COST_CODE, Field(Assert.Single(oCodes.DataList["COST_CODE_LIST"]), "COST_CODE").ToString());
            // Amounts are quantity times rate: 12.5 × 40 = 500 for the first item and 3 × 100 =
            // 300 for the second, the BUDGET_AMOUNT values checked below.
            BudgetLineItem oFirst = new BudgetLineItem { PROCESS_ID = 1, ORDER_ID = iOrderId, COST_CODE_ID = oCivil.COST_CODE_ID, BUDGET_LINEITEM_NO = "BLI-1", BUDGET_LINEITEM_DESC = "Excavation", BUDGET_QUANTITY = 12.5m, BUDGET_RATE = 40 };
            BudgetLineItem oSecond = new BudgetLineItem { PROCESS_ID = 2, ORDER_ID = iOrderId, COST_CODE_ID = oSteel.COST_CODE_ID, BUDGET_LINEITEM_NO = "BLI-2", BUDGET_LINEITEM_DESC = "Rebar", BUDGET_QUANTITY = 3, BUDGET_RATE = 100 };
            // On success CreateBudgetLineItem sets BUDGET_LINEITEM_ID on the object passed; the
            // detail, update, distribution and remove calls below take it from there.
            Assert.True(oCost.CreateBudgetLineItem(oFirst) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.True(oCost.CreateBudgetLineItem(oSecond) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));

            DataResponse oList = oCost.GetBudgetLineItemList(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            Assert.True(oList?.DataList != null, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // The numbers are sorted in the test, so the check does not depend on the order
            // GetBudgetLineItemList returns its rows.
            Assert.Equal(new[] { "BLI-1", "BLI-2" }, oList.DataList["LINEITEM_LIST"].Select(r => Field(r, "BUDGET_LINEITEM_NO").ToString()).OrderBy(s => s));
            DataResponse oDetails = oCost.GetBudgetLineItemDetails(Request(sToken, ("BUDGET_LINEITEM_ID", (long)oSecond.BUDGET_LINEITEM_ID.Value)));
            List<BaseDataType> oRow = Assert.Single(oDetails.DataList["LINE_ITEM_DETAILS"]);
            Assert.Equal("Rebar", Field(oRow, "BUDGET_LINEITEM_DESC").ToString());
            // 300 is the second item's 3 × 100.
            Assert.Equal(300m, Convert.ToDecimal(Field(oRow, "BUDGET_AMOUNT")));

            // Only the quantity changes; with the stored rate of 100 the amount becomes 4 × 100 =
            // 400.
            oSecond.BUDGET_QUANTITY = 4;
            Assert.True(oCost.UpdateBudgetLineItem(oSecond) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            oDetails = oCost.GetBudgetLineItemDetails(Request(sToken, ("BUDGET_LINEITEM_ID", (long)oSecond.BUDGET_LINEITEM_ID.Value)));
            Assert.Equal(400m, Convert.ToDecimal(Field(oDetails.DataList["LINE_ITEM_DETAILS"][0], "BUDGET_AMOUNT")));
            // An update to the number of another line item of the project is refused.
            oBaton.Messages.Clear();
            // The request carries only the second item's id and the first item's number BLI-1; the
            // refusal shows as a code other than Success plus a baton message.
            Assert.NotEqual(ReturnCode.Success, oCost.UpdateBudgetLineItem(new BudgetLineItem { PROCESS_ID = 2, ORDER_ID = iOrderId, BUDGET_LINEITEM_ID = oSecond.BUDGET_LINEITEM_ID, BUDGET_LINEITEM_NO = "BLI-1" }));
            Assert.Contains("A budget line item with this number already exists in the project.", string.Join(" | ", oBaton.Messages.Select(m => m.Message)));

            DataResponse oBudget = oCost.GetBudget(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            // GetBudget gives one row per cost code, found here by COST_CODE_ID: civil 500 from
            // the first item, steel 400 from the updated second.
            Assert.Equal(new[] { 500m, 400m }, new[] { oCivil, oSteel }.Select(c => Convert.ToDecimal(Field(oBudget.DataList["BUDGET"].Single(r => Convert.ToInt32(Field(r, "COST_CODE_ID")) == c.COST_CODE_ID), "BUDGET_AMOUNT"))));

            // ManageBudgetLineItemDistribution spreads the first line item over two months (its header and two rows); BetaDistributeBudgetLineItem
            // spreads it by its alpha and beta values; GetBudgetLineItemDistributionDetails reads the stored rows back.
            DateTime dFrom = DateTime.Today.AddDays(1);
            // The stored rows of 300 and 200 add up to the item's 500 but differ from the even
            // beta spread, which lets the read further down tell stored rows from computed ones.
            BudgetDistribution oSpread = new BudgetDistribution { PROCESS_ID = 1, budgetDistributionHeader = new BudgetDistributionHeader { OPERATION_ID = 0, BUDGET_LINEITEM_ID = oFirst.BUDGET_LINEITEM_ID, BUDGET_DISTRIBUTION = 1, BUDGET_DISTRIBUTION_MODE = 1, BUDGET_LOADING_TYPE = 1, BUDGET_DIST_FROM = dFrom, BUDGET_DIST_TO = dFrom.AddMonths(2), BUDGET_ALPHA_VALUE = 2, BUDGET_BETA_VALUE = 2, BUDGET_WEEK_START = 1, BUDGET_MONTH_MODE = 1, BUDGET_DISTRIBUTED = 1, BUDGET_DISTRIBUTION_INTERVAL = 1 },
                budgetDistributionDetails = new[] { 300m, 200m }.Select((d, i) => new BudgetDistributionDetail { OPERATION_ID = 0, SL_NO = i + 1, BUDGET_DIST_DATE = dFrom.AddMonths(i), BUDGET_DIST_AMOUNT = d, DISTRIBUTION_RULE_ID = 1 }).ToList() };
            Assert.True(oCost.ManageBudgetLineItemDistribution(oSpread) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            oBaton.Messages.Clear();
            // Cleared just before, so a failed assert shows only this call's messages.
            DataResponse oBeta = oCost.BetaDistributeBudgetLineItem(Request(sToken, ("BUDGET_LINEITEM_ID", (long)oFirst.BUDGET_LINEITEM_ID.Value)));
            Assert.True(oBeta.DataList != null && oBeta.DataList.Count > 0, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // Alpha and beta of 2 spread the 500 of the line item evenly over its two months.
            Assert.Equal(new[] { 250m, 250m }, oBeta.DataList["DISTRIBUTION_DTL"].Select(r => Math.Round(Convert.ToDecimal(Field(r, "BUDGET_DIST_AMOUNT")), 2)));
            // A line item without a distribution has no alpha and beta values to spread by: refused.
            oBaton.Messages.Clear();
            // The return code is not checked here, only the message.
            oCost.BetaDistributeBudgetLineItem(Request(sToken, ("BUDGET_LINEITEM_ID", (long)oSecond.BUDGET_LINEITEM_ID.Value)));
            Assert.Contains("The alpha and beta values of the distribution must be above zero.", string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            DataResponse oSpreadRead = oCost.GetBudgetLineItemDistributionDetails(Request(sToken, ("BUDGET_LINEITEM_ID", (long)oFirst.BUDGET_LINEITEM_ID.Value), ("PROPERTY_LIST", 1L)));
            // Still 300 and 200 after BetaDistributeBudgetLineItem returned 250 and 250, so the
            // beta call's result did not replace the stored rows.
            Assert.Equal(new[] { 300m, 200m }, oSpreadRead.DataList["DISTRIBUTION_DETAILS"].Select(r => Convert.ToDecimal(Field(r, "BUDGET_DIST_AMOUNT"))));
            Assert.Equal(1, Convert.ToInt32(Field(Assert.Single(oSpreadRead.DataList["DISTRIBUTION_HEADER"]), "BUDGET_DISTRIBUTED")));

            // GetSummary totals the items entered; a baseline freezes them (CreateBaseline, GetBaselines/Details/ItemDetails).
            DataResponse oSummary = oCost.GetSummary(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            List<BaseDataType> oTotals = Assert.Single(oSummary.DataList["BUDGET_SUMMARY"]);
            // 500 + 400 = 900 over the two items, with LINEITEM_COUNT matching.
            Assert.Equal(900m, Convert.ToDecimal(Field(oTotals, "BUDGET_AMOUNT")));
            Assert.Equal(2L, Convert.ToInt64(Field(oTotals, "LINEITEM_COUNT")));
            // CreateBaseline freezes them, twice (B1, B2), read back by GetBaselines, GetBaselineDetails and GetBaselineItemDetails.
            foreach (string sNo in new[] { "B1", "B2" })
            {
                // Both baselines are taken with no change in between, so each freezes the same two
                // items.
                Assert.True(oCost.CreateBaseline(new CostBaselineDetail { PROCESS_ID = 1, ORDER_ID = iOrderId, BASELINE_NO = sNo }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            }
            DataResponse oBaselines = oCost.GetBaselines(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            // Not sorted: the baselines are expected in creation order, and the first row, B1,
            // gives the id used below.
            Assert.Equal(new[] { "B1", "B2" }, oBaselines.DataList["BASELINES"].Select(r => Field(r, "BASELINE_NO").ToString()));
            long lBaselineId = Convert.ToInt64(Field(oBaselines.DataList["BASELINES"][0], "BASELINE_ID"));
            Assert.Equal(900m, Convert.ToDecimal(Field(oBaselines.DataList["BASELINES"][0], "BUDGET_AMOUNT")));
            DataResponse oFrozen = oCost.GetBaselineDetails(Request(sToken, ("BASELINE_ID", lBaselineId)));
            // The frozen rows give the two item amounts, 500 and 400, in this order.
            Assert.Equal(new[] { 500m, 400m }, oFrozen.DataList["BASELINE_DETAILS"].Select(r => Convert.ToDecimal(Field(r, "BUDGET_AMOUNT"))));

            oBaton.Messages.Clear();
            BudgetLineItem oAgain = new BudgetLineItem { PROCESS_ID = 3, ORDER_ID = iOrderId, COST_CODE_ID = oCivil.COST_CODE_ID, BUDGET_LINEITEM_NO = "BLI-1", BUDGET_QUANTITY = 1, BUDGET_RATE = 1 };
            // BLI-1 is still held by the first item, so a new item with that number is refused,
            // and no id is written back into oAgain.
            Assert.NotEqual(ReturnCode.Success, oCost.CreateBudgetLineItem(oAgain));
            Assert.Null(oAgain.BUDGET_LINEITEM_ID);
            Assert.Contains("already", string.Join(" | ", oBaton.Messages.Select(m => m.Message)));

            oBaton.Messages.Clear();
            // The first item is removed after the baseline was taken, so the baseline read below
            // must still find it.
            Assert.True(oCost.RemoveBudgetLineItem(oFirst) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            oList = oCost.GetBudgetLineItemList(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            Assert.Equal("BLI-2", Field(Assert.Single(oList.DataList["LINEITEM_LIST"]), "BUDGET_LINEITEM_NO").ToString());
            // The baseline keeps the removed item.
            DataResponse oItems = oCost.GetBaselineItemDetails(Request(sToken, ("BASELINE_ID", lBaselineId), ("BUDGET_LINEITEM_ID", Newtonsoft.Json.Linq.JToken.FromObject(new[] { oFirst.BUDGET_LINEITEM_ID.Value }))));
            // BUDGET_LINEITEM_ID went in as a JSON array of ids, here holding only the removed
            // item's id.
            Assert.Equal("Excavation", Field(Assert.Single(oItems.DataList["BASELINE_ITEMS"]), "BUDGET_LINEITEM_DESC").ToString());
        }

        /// <summary>An update that gives only the quantity, only the rate, or a quantity of zero leaves the amount of the stored quantity and rate.</summary>
        [Fact]
        public void AnUpdateOfTheQuantityOrTheRateAloneGivesTheAmountOfBoth()
        {
            (CBaton oBaton, string sToken, int iOrderId, BudgetLineItem[] aoItems) = CostTests.Budgeted(26063);
            // Each update passes only PROCESS_ID, ORDER_ID, the item id and the one value that
            // changes; the cases run in order on the same item, so each builds on the one before.
            CCost oCost = new CCost(ref oBaton);
            // Traced: quantity 20 with the stored rate gives 2000, so that rate is 100; rate 50
            // with the stored quantity 20 gives 1000; quantity 0 with rate 50 gives 0, so a zero
            // quantity is stored, unlike a null one.
            foreach ((decimal? dQuantity, decimal? dRate, decimal dAmount) in new (decimal?, decimal?, decimal)[] { (20, null, 2000), (null, 50, 1000), (0, null, 0) })
            {
                Assert.True(oCost.UpdateBudgetLineItem(new BudgetLineItem { PROCESS_ID = 1, ORDER_ID = iOrderId, BUDGET_LINEITEM_ID = aoItems[0].BUDGET_LINEITEM_ID, BUDGET_QUANTITY = dQuantity, BUDGET_RATE = dRate }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
                DataResponse oDetails = oCost.GetBudgetLineItemDetails(Request(sToken, ("BUDGET_LINEITEM_ID", (long)aoItems[0].BUDGET_LINEITEM_ID.Value)));
                Assert.Equal(dAmount, Convert.ToDecimal(Field(Assert.Single(oDetails.DataList["LINE_ITEM_DETAILS"]), "BUDGET_AMOUNT")));
            }
        }
    }
}
