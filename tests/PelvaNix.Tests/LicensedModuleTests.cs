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
using SubModules = Wrench_Shared.CEnumerator.SubModules;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Licensed modules (jobs 43, 45-59). No licence ships, so each gateway entry is refused at the token guard
    /// (ManageLogin -> ValidateModuleLicense) with the "module is not licensed" message, and writes nothing.
    /// The Biz-only jobs (RFI, Risk, Tender, Vendor, BOQ, JMS) reach no licence check on their paths; the check
    /// itself refuses each of their modules.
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
                        oCounts[oReader.GetString(0)] = oReader.GetInt64(1);
                    }
                }
            }
            return oCounts;
        }

        /// <summary>Runs a gateway call on a fresh session and asserts it is refused by the licence check with the given status, writing nothing.</summary>
        private static void AssertRefused(int iLoginId, Func<string, ProcessResponse> oCall, ReturnCode eStatus)
        {
            string sToken = TestSession.Open(iLoginId);
            Dictionary<string, long> oBefore = RowCounts();
            ProcessResponse oResponse = oCall(sToken);
            Dictionary<string, long> oAfter = RowCounts();

            ProcessDetail oDetail = Assert.Single(oResponse.ProcessDetails);
            Assert.Equal((int)eStatus, oDetail.ProcessStatus);
            Assert.Equal(new[] { CMsgManager.GetMessage(Modules.Core, (int)Wrench_MessageBank.CEnumerator.CoreAppMsg.AA1054).Message }, oDetail.Errors);
            Assert.True(oResponse.ObjectInfo == null || oResponse.ObjectInfo.Count == 0);
            Assert.Empty(oBefore.Where(x => oAfter[x.Key] != x.Value).Select(x => x.Key));
        }

        #endregion

        #region Defects (jobs 45-47): GW CDefectManagement, checked as module WII with sub-module DM / IM / NCR

        [Fact]
        public void Job45_CreateSnagGroupIsRefusedWithoutLicence()
        {
            AssertRefused(9601, s => new GateWay.CDefectManagement().CreateSnagGroup(new SnagGroupRequest
            {
                Token = s,
                snagGroups = new List<SnagGroup> { new SnagGroup { PROCESS_ID = 1, snagGroupHeader = new SnagGroupHeader { OPERATION_ID = 1 } } }
            }), ReturnCode.Failure);
        }

        [Fact]
        public void Job46_CreateIssueGroupIsRefusedWithoutLicence()
        {
            AssertRefused(9602, s => new GateWay.CDefectManagement().CreateIssueGroup(new IssueGroupRequest
            {
                Token = s,
                IssueGroups = new List<IssueGroup> { new IssueGroup { PROCESS_ID = 1, issueGroupHeader = new IssueGroupHeader { OPERATION_ID = 1 } } }
            }), ReturnCode.Failure);
        }

        [Fact]
        public void Job47_CreateNCRGroupIsRefusedWithoutLicence()
        {
            AssertRefused(9603, s => new GateWay.CDefectManagement().CreateNCRGroup(new NCRGroupRequest
            {
                Token = s,
                nCRGroups = new List<NCRGroup> { new NCRGroup { PROCESS_ID = 1, nCRGroupHeader = new NCRGroupHeader { OPERATION_ID = 1 } } }
            }), ReturnCode.Failure);
        }

        #endregion

        #region Cost (jobs 49-52): GW CCost, checked as Cost_Budgeten / Claim_Bascoming / CVM_Changerequest

        [Fact]
        public void Job49_CreateBudgetLineItemIsRefusedWithoutLicence()
        {
            AssertRefused(9604, s => new GateWay.CCost().CreateBudgetLineItem(new BudgetLineItemRequest
            {
                Token = s,
                budgetLineItems = new List<BudgetLineItem> { new BudgetLineItem { PROCESS_ID = 1, BUDGET_LINEITEM_NO = "P-BLI-1", BUDGET_QUANTITY = 1, BUDGET_RATE = 1 } }
            }), ReturnCode.Exception);
        }

        [Fact]
        public void Job50_CreateCommitmentIsRefusedWithoutLicence()
        {
            AssertRefused(9605, s => new GateWay.CCost().CreateCommitment(new CommitmentRequest
            {
                Token = s,
                commitments = new List<Commitment> { new Commitment { PROCESS_ID = 1, COMMITMENT_REF_NO = "P-CMT-1" } }
            }), ReturnCode.Exception);
        }

        [Fact]
        public void Job51_CreateChangeRequestIsRefusedWithoutLicence()
        {
            AssertRefused(9606, s => new GateWay.CCost().CreateChangeRequest(new ChangeRequestRequest
            {
                Token = s,
                ChangeRequests = new List<ChangeRequest> { new ChangeRequest { PROCESS_ID = 1, changeRequestHeader = new ChangeRequestHeader() } }
            }), ReturnCode.Exception);
        }

        [Fact]
        public void Job52_GetBudgetCashflowIsRefusedWithoutLicence()
        {
            AssertRefused(9607, s => new GateWay.CCost().GetBudgetCashflow(new DataRequest { Token = s }), ReturnCode.Exception);
        }

        #endregion

        #region Biz-only (jobs 43, 48, 53-59): no gateway; the licence check refuses each module

        [Theory]
        [InlineData(9608, Modules.RFI)]
        [InlineData(9609, Modules.RiskManagement)]
        [InlineData(9610, Modules.Tender)]
        [InlineData(9611, Modules.VendorManagement)]
        [InlineData(9612, Modules.BillOfQuantity)]
        [InlineData(9613, Modules.JMS)]
        public void BizOnlyModuleIsRefusedByTheLicenceCheck(int iLoginId, Modules eModule)
        {
            string sToken = TestSession.Open(iLoginId);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Failure, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle, true, eModule, SubModules.None));
            Assert.Equal(CMsgManager.GetMessage(Modules.Core, (int)Wrench_MessageBank.CEnumerator.CoreAppMsg.AA1054).Message, Assert.Single(oBaton.Messages).Message);
        }

        #endregion
    }
}
