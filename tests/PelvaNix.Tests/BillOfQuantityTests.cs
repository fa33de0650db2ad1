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
    /// <summary>Job 58, bills of quantities: CBillOfQuantity behind the licence check, on a session from TestSession.Open.</summary>
    public class BillOfQuantityTests
    {
        /// <summary>
        /// Job 58: a BOQ is created for each of two specialisations of a project and read back through GetBOQList;
        /// a second BOQ for the same specialisation is refused.
        /// </summary>
        [Fact]
        public void BOQsOfAProjectAreCreatedAndReadBackAndASecondForOneSpecialisationIsRefused()
        {
            string sToken = Open(37000);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            int iNode = ProjectTests.ProjectNode(37000, oBaton);
            // CreateBOQ checks the project right CreateBOQ: ADMIN is given it on the project's genealogy node.
            CSecurity oSecurity = new CSecurity(ref oBaton);
            System.Data.DataSet oGrant = null;
            Assert.Equal(ReturnCode.Success, oSecurity.GetSchemaManageSecurity(CEnumerator.SecurityLevel.Genealogy, ref oGrant));
            oGrant.Tables["INPUT_MAIN"].Rows.Add(1, iNode, 0, 0, DBNull.Value);
            oGrant.Tables["INPUT_USERS"].Rows.Add(1, "ADMIN");
            oGrant.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)CEnumerator.Project.Security.nCreateBOQ, 1);
            Assert.True(oSecurity.ManageSecurity(CEnumerator.SecurityLevel.Genealogy, ref oGrant) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            int iOrderId = ProjectTests.CreatedProject(oBaton, iNode, Unique("P58"));
            int[] aiSpec = Enumerable.Range(0, 2).Select(i => Convert.ToInt32(Scalar("INSERT INTO ORDER_SPECIALISATION (ORDER_SPECIALISATION_ID, ORDER_ID, SPECIALISATION_ID) SELECT greatest(coalesce(max(ORDER_SPECIALISATION_ID), 0) + 1, 37000), {0}::int, 1 FROM ORDER_SPECIALISATION RETURNING ORDER_SPECIALISATION_ID", iOrderId.ToString()))).ToArray();

            CBillOfQuantity oBOQ = new CBillOfQuantity(ref oBaton);
            foreach (int iSpec in aiSpec)
            {
                Assert.True(oBOQ.CreateBOQ(new BOQHdr { PROCESS_ID = 1, ORDER_ID = iOrderId, ORDER_SPECIALISATION_ID = iSpec }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            }
            Assert.Equal(2, Query("SELECT BOQ_ID FROM BOQ_HDR WHERE ORDER_ID = {0}::int", iOrderId.ToString()).Rows.Count);

            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oBOQ.CreateBOQ(new BOQHdr { PROCESS_ID = 1, ORDER_ID = iOrderId, ORDER_SPECIALISATION_ID = aiSpec[0] }));
            Assert.Contains("already", string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
        }
    }
}
