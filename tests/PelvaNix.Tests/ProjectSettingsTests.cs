using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Job 19, project document-control settings: a project's ageing days for a genealogy node added, then removed, through ManageAgeingDays and read back from the table; the IP addresses a project may be reached from; the servers it replicates to.</summary>
    public class ProjectSettingsTests
    {
        private static DataTable AgeingRows(int iOrderId)
        {
            CBaton oBaton = new CBaton();
            DataSet oFound = new CDBManager(ref oBaton).GetData(new List<SQL> { new SQL { Query = "SELECT GENO_KEY, AGEING_DAYS_LOW, AGEING_DAYS_MEDIUM, AGEING_DAYS_HIGH FROM ORDER_GENO_AGEING_DAYS WHERE ORDER_ID = {0}", Parameter = new List<string> { iOrderId.ToString() } } }, false);
            return oFound.Tables[0];
        }

        [Fact]
        public void AgeingDaysAddedForAProjectAreReadBackAndRemoved()
        {
            CBaton oBaton = ProjectTests.SignedIn(8300);
            int iOrderId = PlanningTests.PutProject(83000, "SET-83000");
            CProjects oProjects = new CProjects(ref oBaton);

            DataSet oInput = oProjects.GetSchemaManageAgeingDays();
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", iOrderId.ToString());
            oInput.Tables["ADD_GENO_AGEING_DAYS"].Rows.Add("1", 1, "5", "10", "20");
            ReturnCode eResult = oProjects.ManageAgeingDays(oInput);
            Assert.True(eResult == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataTable oRows = AgeingRows(iOrderId);
            Assert.Single(oRows.Rows);
            Assert.Equal("1|5|10|20", string.Join("|", oRows.Rows[0].ItemArray));

            oInput = oProjects.GetSchemaManageAgeingDays();
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", iOrderId.ToString());
            oInput.Tables["REMOVE_GENO_AGEING_DAYS"].Rows.Add("1", "1");
            eResult = oProjects.ManageAgeingDays(oInput);
            Assert.True(eResult == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Empty(AgeingRows(iOrderId).Rows);
        }

        /// <summary>
        /// Job 19: two IP address ranges a project may be reached from, added through ManageProjectIPAddress on a project
        /// created from the start, are read back by GetProjectDetails; a range whose start comes after its end is refused.
        /// </summary>
        [Fact]
        public void IPAddressRangesAddedToAProjectAreReadBack()
        {
            CBaton oBaton = ProjectTests.SignedIn(19200);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(19200, oBaton), TestSession.Unique("P19"));
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet Ranges(params (string, string)[] aRanges)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageProjectIPAddress(), iOrderId);
                foreach ((string sStart, string sEnd) in aRanges)
                {
                    DataRow oRow = oInput.Tables["ADD_IP_ADDRESS"].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["IP_ADDRESS_TYPE"] = (int)CEnumerator.IpAddressType.IPv4;
                    oRow["IP_ADDRESS_START"] = sStart;
                    oRow["IP_ADDRESS_END"] = sEnd;
                    oRow["DESCRIPTION"] = "Range " + sStart;
                    oInput.Tables["ADD_IP_ADDRESS"].Rows.Add(oRow);
                }
                return oInput;
            }

            Assert.True(oProjects.ManageProjectIPAddress(Ranges(("10.1.0.1", "10.1.0.9"), ("10.2.0.5", "10.2.0.5"))) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataSet oDetails = null;
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.OrderIpAddressCheck }));
            Assert.Equal("10.1.0.1-10.1.0.9|10.2.0.5-10.2.0.5", string.Join("|", oDetails.Tables["ORDER_IP_ADDRESS_DTLS"].Rows.Cast<DataRow>().Select(r => r["IP_ADDRESS_START"] + "-" + r["IP_ADDRESS_END"]).OrderBy(x => x)));

            Assert.NotEqual(ReturnCode.Success, oProjects.ManageProjectIPAddress(Ranges(("10.3.0.9", "10.3.0.1"))));
            Assert.Contains("The start of an IP address range comes after its end.", oBaton.Messages.Select(m => m.ToString()));
        }

        /// <summary>
        /// Job 19: two satellite servers a project created from the start replicates to, added through ManageServerConfiguration, are
        /// in ORDER_REPLICA_SERVER_CONFIG (no read entry of the project shows them) and one is taken off again; a server given again
        /// and one that does not exist are refused.
        /// </summary>
        [Fact]
        public void ReplicationServersOfAProjectAreAddedAndRemoved()
        {
            CBaton oBaton = ProjectTests.SignedIn(51003);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(51003, oBaton), TestSession.Unique("P19"));
            TestSession.Query("INSERT INTO SERVER_MST (SERVER_ID, SERVER_NAME, SERVER_TYPE, PARENT_SERVER_ID) VALUES (51003, 'Satellite 51003', 2, 1), (51004, 'Satellite 51004', 2, 1) RETURNING SERVER_ID");
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet Servers(string sTable, params int[] aiServers)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageServerConfiguration(), iOrderId);
                foreach (int iServer in aiServers)
                {
                    oInput.Tables[sTable].Rows.Add(1, iServer);
                }
                return oInput;
            }
            string Configured()
            {
                CBaton oRead = new CBaton();
                DataSet oFound = new CDBManager(ref oRead).GetData(new List<SQL> { new SQL { Query = "SELECT SERVER_ID FROM ORDER_REPLICA_SERVER_CONFIG WHERE ORDER_ID = {0} ORDER BY SERVER_ID", Parameter = new List<string> { iOrderId.ToString() } } }, false);
                return string.Join("|", oFound.Tables[0].Rows.Cast<DataRow>().Select(r => r[0].ToString()));
            }

            Assert.True(oProjects.ManageServerConfiguration(Servers("ADD_REPLICATION_SERVER", 51003, 51004)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("51003|51004", Configured());
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageServerConfiguration(Servers("ADD_REPLICATION_SERVER", 51003)));
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageServerConfiguration(Servers("ADD_REPLICATION_SERVER", 51999)));
            Assert.Contains("Some of the servers given do not exist.", oBaton.Messages.Select(m => m.ToString()));
            Assert.True(oProjects.ManageServerConfiguration(Servers("REMOVE_REPLICATION_SERVER", 51003)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("51004", Configured());
        }
    }
}
