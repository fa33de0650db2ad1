/*
 * Checks that gateway calls into two licensed modules are refused and leave the database
 * unchanged. Each test opens a session for a fixed login and hands a gateway call to
 * AssertRefused. That helper snapshots row counts of every public table before and after the call.
 * It then requires a single process detail carrying the expected status and the core message
 * AA1054, no returned objects, and identical counts.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Npgsql;
using Wrench_DataContract.Cost;
using Wrench_DataContract.DefectManagement;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Xunit;
using Modules = Wrench_Shared.CEnumerator.Modules;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Licensed modules behind their gateways. No licence ships, so a gateway entry of Defects or Cost is refused at
    /// the token guard (ManageLogin -> ValidateModuleLicense) with the "module is not licensed" message, and writes nothing.
    /// </summary>
    public class LicensedModuleTests
    {
        #region Helpers

        /// <summary>Rows in every table of the database, by table.</summary>
        private static Dictionary<string, long> RowCounts()
        {
            Dictionary<string, long> oCounts = new Dictionary<string, long>();
            using (NpgsqlConnection oConnection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PelvaNix"].ConnectionString))
            {
                oConnection.Open();
                using (NpgsqlCommand oCommand = new NpgsqlCommand("SELECT table_name, (xpath('/row/c/text()', query_to_xml(format('SELECT count(*) AS c FROM %I.%I', table_schema, table_name), false, true, '')))[1]::text::bigint FROM information_schema.tables WHERE table_schema = 'public' AND table_type = 'BASE TABLE'", oConnection))
                using (NpgsqlDataReader oReader = oCommand.ExecuteReader())
                {
                    while (oReader.Read())
                    {
                        // Keys are bare table names, which is unambiguous because the query is
                        // restricted to the public schema.
                        oCounts[oReader.GetString(0)] = oReader.GetInt64(1);
                    }
                }
            }
            return oCounts;
        }

        /// <summary>Runs a gateway call on a fresh session and asserts it is refused by the licence check with the given status, writing nothing.</summary>
        private static void AssertRefused(int iLoginId, Func<string, ProcessResponse> oCall, ReturnCode eStatus)
        {
            // The session is opened before the first snapshot, so any rows it writes are already
            // in the baseline and only the gateway call's writes are compared.
            string sToken = TestSession.Open(iLoginId);
            Dictionary<string, long> oBefore = RowCounts();
            ProcessResponse oResponse = oCall(sToken);
            Dictionary<string, long> oAfter = RowCounts();

            // Assert.Single fails unless the response holds exactly one process detail.
            ProcessDetail oDetail = Assert.Single(oResponse.ProcessDetails);
            Assert.Equal((int)eStatus, oDetail.ProcessStatus);
            // The errors must equal this one-element sequence exactly, so extra or reordered
            // messages fail.
            Assert.Equal(new[] { CMsgManager.GetMessage(Modules.Core, (int)Wrench_MessageBank.CEnumerator.CoreAppMsg.AA1054).Message }, oDetail.Errors);
            Assert.True(oResponse.ObjectInfo == null || oResponse.ObjectInfo.Count == 0);
            // Collects the names of tables whose count changed; any name listed fails the test.
            Assert.Empty(oBefore.Where(x => oAfter[x.Key] != x.Value).Select(x => x.Key));
        }

        #endregion

        #region Defects: GW CDefectManagement, checked as module WII (= DefectManagement) with a sub-module

        [Fact]
        public void CreateSnagGroupIsRefusedWithoutLicence()
        {
            // Defects refusal is expected to report Failure.
            AssertRefused(9601, s => new GateWay.CDefectManagement().CreateSnagGroup(new SnagGroupRequest
            {
                Token = s,
                snagGroups = new List<SnagGroup> { new SnagGroup { PROCESS_ID = 1, snagGroupHeader = new SnagGroupHeader { OPERATION_ID = 1 } } }
            }), ReturnCode.Failure);
        }

        #endregion

        #region Cost: GW CCost, checked as Cost_Budgeten (= Cost)

        [Fact]
        public void CreateBudgetLineItemIsRefusedWithoutLicence()
        {
            // Cost refusal is expected to report Exception rather than Failure.
            AssertRefused(9604, s => new GateWay.CCost().CreateBudgetLineItem(new BudgetLineItemRequest
            {
                Token = s,
                budgetLineItems = new List<BudgetLineItem> { new BudgetLineItem { PROCESS_ID = 1, BUDGET_LINEITEM_NO = "P-BLI-1", BUDGET_QUANTITY = 1, BUDGET_RATE = 1 } }
            }), ReturnCode.Exception);
        }

        #endregion
    }
}
