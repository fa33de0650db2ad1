/*
 * Tests project settings kept by CProjects. Every test but the last signs in through
 * ProjectTests.SignedIn and gets a project from ProjectTests.CreatedProject or
 * PlanningTests.PutProject. It builds input DataSets from the matching GetSchema method and calls
 * a Manage entry. It then reads the result back through GetProjectDetails, another read entry of
 * CProjects, or SQL through CDBManager or TestSession. Refusals are checked by a non-success
 * return plus a message on the CBaton that CProjects holds. The local Refusal helpers return the
 * last message without clearing, so they rely on the refusing call adding its message last.
 */
using System;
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
    /// <summary>Project document-control settings: a project's ageing days for a genealogy node added, then removed, through ManageAgeingDays and read back from the table; the IP addresses a project may be reached from; the servers it replicates to; its code masters.</summary>
    public class ProjectSettingsTests
    {
        /// <summary>
        /// Reads the project's ageing rows straight from ORDER_GENO_AGEING_DAYS with its own CBaton
        /// and CDBManager, so the read adds nothing to the baton under test. The ItemArray checks
        /// rely on the column order of the SELECT: node key, then low, medium and high.
        /// </summary>
        private static DataTable AgeingRows(int iOrderId)
        {
            CBaton oBaton = new CBaton();
            DataSet oFound = new CDBManager(ref oBaton).GetData(new List<SQL> { new SQL { Query = "SELECT GENO_KEY, AGEING_DAYS_LOW, AGEING_DAYS_MEDIUM, AGEING_DAYS_HIGH FROM ORDER_GENO_AGEING_DAYS WHERE ORDER_ID = {0}", Parameter = new List<string> { iOrderId.ToString() } } }, false);
            return oFound.Tables[0];
        }

        /// <summary>
        /// Ageing days for genealogy node 1 are added, refused when added again, changed, and
        /// removed.
        /// </summary>
        [Fact]
        public void AgeingDaysAddedForAProjectAreReadBackAndRemoved()
        {
            CBaton oBaton = ProjectTests.SignedIn(8300);
            // PlanningTests.PutProject gives this test's project; the id it returns is the one the
            // ageing rows are looked up by.
            int iOrderId = PlanningTests.PutProject(83000, "SET-83000");
            CProjects oProjects = new CProjects(ref oBaton);

            DataSet oInput = oProjects.GetSchemaManageAgeingDays();
            // The INPUT_MAIN row gets process "1" and the project id as text; the detail rows
            // below carry the same "1".
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", iOrderId.ToString());
            // Positional ADD row: "1", node key 1, then low 5, medium 10 and high 20, read back as
            // "1|5|10|20".
            oInput.Tables["ADD_GENO_AGEING_DAYS"].Rows.Add("1", 1, "5", "10", "20");
            ReturnCode eResult = oProjects.ManageAgeingDays(oInput);
            Assert.True(eResult == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataTable oRows = AgeingRows(iOrderId);
            Assert.Single(oRows.Rows);
            Assert.Equal("1|5|10|20", string.Join("|", oRows.Rows[0].ItemArray));
            // The same input is sent again unchanged; node 1 already has ageing days, so it is
            // refused.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageAgeingDays(oInput));
            Assert.Contains("Ageing days are set for a genealogy node of the project already.", oBaton.Messages.Select(m => m.ToString()));

            // The limits are changed (BizLogic #58, UpdateGenoAgeingDays).
            oInput = oProjects.GetSchemaManageAgeingDays();
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", iOrderId.ToString());
            // UPDATE row for node 1 that moves each limit up by one: 6, 11 and 21.
            oInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows.Add("1", 1, "6", "11", "21");
            Assert.True(oProjects.ManageAgeingDays(oInput) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("1|6|11|21", string.Join("|", AgeingRows(iOrderId).Rows[0].ItemArray));

            oInput = oProjects.GetSchemaManageAgeingDays();
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", iOrderId.ToString());
            // REMOVE row with "1" and "1"; afterwards the table holds no row for the project.
            oInput.Tables["REMOVE_GENO_AGEING_DAYS"].Rows.Add("1", "1");
            eResult = oProjects.ManageAgeingDays(oInput);
            Assert.True(eResult == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Empty(AgeingRows(iOrderId).Rows);
        }

        /// <summary>
        /// Two projects a project refers to, added through ManageProjectReference, are read back by GetProjectDetails
        /// (REF_DETAILS) and one is taken off again; a project referring to itself, or to one it already refers to, is refused.
        /// </summary>
        [Fact]
        public void ProjectReferencesAddedToAProjectAreReadBack()
        {
            CBaton oBaton = ProjectTests.SignedIn(68330);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(68330, oBaton), TestSession.Unique("P19"));
            // Two more projects, coded REF-68331 and REF-68332, which Referred lists by
            // REF_ORDER_NO.
            PlanningTests.PutProject(68331, "REF-68331");
            PlanningTests.PutProject(68332, "REF-68332");
            CProjects oProjects = new CProjects(ref oBaton);
            // Passes the table name and order ids to a ProjectTests.ProjectInput overload over the
            // ManageProjectReference schema.
            DataSet References(string sTable, params int[] aiOrders) => ProjectTests.ProjectInput(oProjects.GetSchemaManageProjectReference(), iOrderId, sTable, aiOrders);
            // Reads REF_DETAILS of the Reference section and joins the REF_ORDER_NO values,
            // sorted.
            string Referred()
            {
                DataSet oDetails = null;
                Assert.True(oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.Reference }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
                return string.Join("|", oDetails.Tables["REF_DETAILS"].Rows.Cast<DataRow>().Select(r => r["REF_ORDER_NO"].ToString()).OrderBy(s => s));
            }

            Assert.True(oProjects.ManageProjectReference(References("ADD_ORDER_REF", 68331, 68332)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("REF-68331|REF-68332", Referred());
            Assert.True(oProjects.ManageProjectReference(References("REMOVE_ORDER_REF", 68331)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("REF-68332", Referred());

            // The project's own id is refused.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageProjectReference(References("ADD_ORDER_REF", iOrderId)));
            Assert.Contains("A project cannot refer to itself.", oBaton.Messages.Select(m => m.ToString()));
            // 68332 is still referred to after the removal, so adding it again is refused.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageProjectReference(References("ADD_ORDER_REF", 68332)));
            Assert.Contains("A project given is already referred to by this project, or is given more than once.", oBaton.Messages.Select(m => m.ToString()));
        }

        /// <summary>
        /// Two IP address ranges a project may be reached from, added through ManageProjectIPAddress on a project
        /// created from the start, are read back by GetProjectDetails; a range whose start comes after its end is refused.
        /// </summary>
        [Fact]
        public void IPAddressRangesAddedToAProjectAreReadBack()
        {
            CBaton oBaton = ProjectTests.SignedIn(19200);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(19200, oBaton), TestSession.Unique("P19"));
            CProjects oProjects = new CProjects(ref oBaton);
            // Builds a ManageProjectIPAddress input with one IPv4 ADD row per (start, end) pair,
            // described as "Range " plus the start. Called with no pairs, it gives an input whose
            // ADD table is empty; the change below uses that as its base.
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

            // The first range is narrowed and the second taken off (BizLogic #278@CProjects.IsValidIPAddress, #1050/#2163@CProjects.ManageProjectIPAddress).
            DataRow[] aoRanges = oDetails.Tables["ORDER_IP_ADDRESS_DTLS"].Select("", "IP_ADDRESS_START");
            DataSet oChange = Ranges();
            oChange.Tables["UPDATE_IP_ADDRESS"].Rows.Add(1, aoRanges[0]["ORDER_IP_ADDRESS_ID"], (int)CEnumerator.IpAddressType.IPv4, "10.1.0.2", "10.1.0.8", "Narrowed");
            // The second range is removed in the same call as the update.
            oChange.Tables["REMOVE_IP_ADDRESS"].Rows.Add(1, aoRanges[1]["ORDER_IP_ADDRESS_ID"]);
            // Clears the refusal message from above so a failure here shows only this call's
            // messages.
            oBaton.Messages.Clear();
            Assert.True(oProjects.ManageProjectIPAddress(oChange) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.OrderIpAddressCheck }));
            // One row is left: the narrowed range with its new description.
            Assert.Equal("10.1.0.2-10.1.0.8 Narrowed", string.Join("|", oDetails.Tables["ORDER_IP_ADDRESS_DTLS"].Rows.Cast<DataRow>().Select(r => r["IP_ADDRESS_START"] + "-" + r["IP_ADDRESS_END"] + " " + r["DESCRIPTION"])));
        }

        /// <summary>
        /// Two satellite servers a project created from the start replicates to, added through ManageServerConfiguration, are
        /// in ORDER_REPLICA_SERVER_CONFIG (no read entry of the project shows them) and one is taken off again; a server given again
        /// and one that does not exist are refused.
        /// </summary>
        [Fact]
        public void ReplicationServersOfAProjectAreAddedAndRemoved()
        {
            CBaton oBaton = ProjectTests.SignedIn(51003);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(51003, oBaton), TestSession.Unique("P19"));
            // Two servers are inserted by SQL so ManageServerConfiguration has existing servers to
            // refer to.
            TestSession.Query("INSERT INTO SERVER_MST (SERVER_ID, SERVER_NAME, SERVER_TYPE, PARENT_SERVER_ID) VALUES (51003, 'Satellite 51003', 2, 1), (51004, 'Satellite 51004', 2, 1) RETURNING SERVER_ID");
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet Servers(string sTable, params int[] aiServers) => ProjectTests.ProjectInput(oProjects.GetSchemaManageServerConfiguration(), iOrderId, sTable, aiServers);
            // Uses a separate CBaton so this read cannot add to the messages under test. Ordering
            // by SERVER_ID keeps the joined text stable, as in "51003|51004".
            string Configured()
            {
                CBaton oRead = new CBaton();
                DataSet oFound = new CDBManager(ref oRead).GetData(new List<SQL> { new SQL { Query = "SELECT SERVER_ID FROM ORDER_REPLICA_SERVER_CONFIG WHERE ORDER_ID = {0} ORDER BY SERVER_ID", Parameter = new List<string> { iOrderId.ToString() } } }, false);
                return string.Join("|", oFound.Tables[0].Rows.Cast<DataRow>().Select(r => r[0].ToString()));
            }

            Assert.True(oProjects.ManageServerConfiguration(Servers("ADD_REPLICATION_SERVER", 51003, 51004)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("51003|51004", Configured());
            // 51003 is already configured, so adding it again is refused; its message is not
            // checked.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageServerConfiguration(Servers("ADD_REPLICATION_SERVER", 51003)));
            // 51999 was never inserted, which gives the message about servers that do not exist.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageServerConfiguration(Servers("ADD_REPLICATION_SERVER", 51999)));
            Assert.Contains("Some of the servers given do not exist.", oBaton.Messages.Select(m => m.ToString()));
            // After removing 51003, only 51004 is configured.
            Assert.True(oProjects.ManageServerConfiguration(Servers("REMOVE_REPLICATION_SERVER", 51003)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("51004", Configured());
        }

        /// <summary>
        /// The code masters of a project created from the start. Two approval status codes (active codes of the project's
        /// customer), two internal status codes and two approval requirement codes from their code masters, and two document link
        /// types, are read back by GetProjectDetails; a code the master lacks is refused, and so is a code given again; an approval
        /// status code is changed and one of each is removed again; cross-referencing turned off removes the project's drawing references.
        /// </summary>
        [Fact]
        public void CodeMastersOfAProjectAreAddedChangedRemovedAndReadBack()
        {
            CBaton oBaton = ProjectTests.SignedIn(60100);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(60100, oBaton), TestSession.Unique("P19"));
            CProjects oProjects = new CProjects(ref oBaton);
            // The codes through the master engine (approval status codes master 41, internal status codes master 42).
            foreach ((string sCode, string sDesc, string sCustomer) in new[] { ("A60101", "Approved", "C60100"), ("A60102", "Commented", "C60100"), ("A60103", "Other customer", "C60199") })
            {
                // A60101 and A60102 belong to customer C60100, and A60103 to C60199; A60103 is the
                // code refused below as not valid for the project.
                ProjectTests.AddedMaster(oBaton, 41, ("APP_STAT_CODE", sCode), ("DESCRIPTION", sDesc), ("CUSTOMER", sCustomer));
            }
            ProjectTests.AddedMaster(oBaton, 42, ("INTR_STAT_CODE", "I60101"), ("DESCRIPTION", "Checked"));
            ProjectTests.AddedMaster(oBaton, 42, ("INTR_STAT_CODE", "I60102"), ("DESCRIPTION", "Reviewed"));
            // Approval requirement codes and document link types are inserted by SQL rather than
            // through the master engine.
            TestSession.Query("INSERT INTO APR_REQ_MSTR (APR_REQ_CODE, APR_REQ_DESC) VALUES ('R60101', 'For approval'), ('R60102', 'For information') RETURNING APR_REQ_CODE");
            TestSession.Query("INSERT INTO DOC_LINK_TYPES (EXTENSION, LINK_TYPE_ID) VALUES ('dwg', 60101), ('pdf', 60102) RETURNING LINK_TYPE_ID");
            // Reads one column of one table in one section and returns its values sorted and
            // joined with "|".
            string Read(CEnumerator.Project.ProjectProperties eSection, string sTable, string sColumn)
            {
                DataSet oDetails = null;
                Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { eSection }));
                return string.Join("|", oDetails.Tables[sTable].Rows.Cast<DataRow>().Select(r => r[sColumn].ToString()).OrderBy(x => x));
            }
            // Asserts the call did not succeed and returns the newest message on the baton;
            // earlier messages are not cleared, so only the last one is compared.
            string Refusal(ReturnCode eResult)
            {
                Assert.NotEqual(ReturnCode.Success, eResult);
                return oBaton.Messages[oBaton.Messages.Count - 1].ToString();
            }

            // Removal rows carry just 1 and the code. Add and change rows carry positional values:
            // 1, the code, "Code " plus the code, "C" plus the code, 50, 0 and 1.
            DataSet Approval(string sTable, params string[] asCodes)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageApprovalStatusCode(), iOrderId);
                foreach (string sCode in asCodes)
                {
                    oInput.Tables[sTable].Rows.Add(sTable == "REMOVE_APP_STATUS_CODE" ? new object[] { 1, sCode } : new object[] { 1, sCode, "Code " + sCode, "C" + sCode, 50, 0, 1 });
                }
                return oInput;
            }
            Assert.True(oProjects.ManageApprovalStatusCode(Approval("ADD_APP_STATUS_CODE", "A60101", "A60102")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("A60101|A60102", Read(CEnumerator.Project.ProjectProperties.ApplicationCodes, "APP_CODE_DETAILS", "APP_STAT_CODE"));
            // A60103 belongs to another customer, so it is refused with the not-valid message.
            Assert.Equal("An approval status code given is not valid for the project: it is not an active code of the project's customer, or not on the project.", Refusal(oProjects.ManageApprovalStatusCode(Approval("ADD_APP_STATUS_CODE", "A60103"))));
            // A60101 is already on the project, which gives the duplicate message.
            Assert.Equal("An approval status code is given twice, or is already on the project.", Refusal(oProjects.ManageApprovalStatusCode(Approval("ADD_APP_STATUS_CODE", "A60101"))));
            // A change row for A60102 whose DESCRIPTION and FIRST_ANTICIPATED are then
            // overwritten, so the stored row reads "Commented, resubmit 1".
            DataSet oChange = Approval("UPDATE_APP_STATUS_CODE", "A60102");
            oChange.Tables["UPDATE_APP_STATUS_CODE"].Rows[0]["DESCRIPTION"] = "Commented, resubmit";
            oChange.Tables["UPDATE_APP_STATUS_CODE"].Rows[0]["FIRST_ANTICIPATED"] = "1";
            Assert.True(oProjects.ManageApprovalStatusCode(oChange) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oProjects.ManageApprovalStatusCode(Approval("REMOVE_APP_STATUS_CODE", "A60101")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // GetProjectDetails must list A60102 alone, and SQL joins its stored DESCRIPTION and
            // FIRST_ANTICIPATED. The scalar works because one code is left on the project.
            Assert.Equal("A60102 Commented, resubmit 1", Read(CEnumerator.Project.ProjectProperties.ApplicationCodes, "APP_CODE_DETAILS", "APP_STAT_CODE") + " " + TestSession.Scalar("SELECT DESCRIPTION || ' ' || FIRST_ANTICIPATED FROM ORDER_APP_STATUS_CODES WHERE ORDER_ID = {0}::int", iOrderId.ToString()));

            // Removal rows carry 1 and the code; add rows carry 1, the code, "Code " plus the
            // code, and 0.
            DataSet Internal(string sTable, params string[] asCodes)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageInternalStatusCode(), iOrderId);
                foreach (string sCode in asCodes)
                {
                    oInput.Tables[sTable].Rows.Add(sTable == "REMOVE_INT_STATUS_CODE" ? new object[] { 1, sCode } : new object[] { 1, sCode, "Code " + sCode, 0 });
                }
                return oInput;
            }
            Assert.True(oProjects.ManageInternalStatusCode(Internal("ADD_INT_STATUS_CODE", "I60101", "I60102")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("I60101|I60102", Read(CEnumerator.Project.ProjectProperties.StatusCodes, "INT_STATUS_CODE_DETAILS", "INT_STATUS_CODE"));
            // I60199 was never added to the internal status master, so it is refused.
            Assert.Equal("An internal status code given is not valid: it is not in the code master, or, to change or remove, not on the project.", Refusal(oProjects.ManageInternalStatusCode(Internal("ADD_INT_STATUS_CODE", "I60199"))));
            // Removing I60101 leaves I60102 alone on the project.
            Assert.True(oProjects.ManageInternalStatusCode(Internal("REMOVE_INT_STATUS_CODE", "I60101")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("I60102", Read(CEnumerator.Project.ProjectProperties.StatusCodes, "INT_STATUS_CODE_DETAILS", "INT_STATUS_CODE"));

            // Rows for both add and removal carry just 1 and the code.
            DataSet Requirement(string sTable, params string[] asCodes)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageApprovalRequirementCode(), iOrderId);
                foreach (string sCode in asCodes)
                {
                    oInput.Tables[sTable].Rows.Add(1, sCode);
                }
                return oInput;
            }
            Assert.True(oProjects.ManageApprovalRequirementCode(Requirement("ADD_APR_REQ_CODES", "R60101", "R60102")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("R60101|R60102", Read(CEnumerator.Project.ProjectProperties.AprReqCode, "APR_REQ_CODE_DETAILS", "APR_REQ_CODE"));
            // R60101 is already on the project.
            Assert.Equal("An approval requirement code given is already on the project.", Refusal(oProjects.ManageApprovalRequirementCode(Requirement("ADD_APR_REQ_CODES", "R60101"))));
            Assert.True(oProjects.ManageApprovalRequirementCode(Requirement("REMOVE_APR_REQ_CODES", "R60102")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("R60101", Read(CEnumerator.Project.ProjectProperties.AprReqCode, "APR_REQ_CODE_DETAILS", "APR_REQ_CODE"));

            // Sets XREF_ENABLED on the INPUT_MAIN row and adds one positional
            // UPDATE_ORDER_DOC_LINK_TYPES row per link type id: 1, the id, 1, 1 and 0.
            DataSet LinkTypes(int iXRefEnabled, params int[] aiTypes)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageDocLinkTypes(), iOrderId);
                oInput.Tables["INPUT_MAIN"].Rows[0]["XREF_ENABLED"] = iXRefEnabled;
                foreach (int iType in aiTypes)
                {
                    oInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows.Add(1, iType, 1, 1, 0);
                }
                return oInput;
            }
            Assert.True(oProjects.ManageDocLinkTypes(LinkTypes(1, 60101, 60102)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // A second call that names only 60102 still leaves both types on the project, as the
            // read that follows shows.
            Assert.True(oProjects.ManageDocLinkTypes(LinkTypes(1, 60102)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("60101|60102", Read(CEnumerator.Project.ProjectProperties.DocAndLinkTypes, "DOC_LINK_TYPES", "LINK_TYPE_ID"));
            // 60199 is not in DOC_LINK_TYPES, so it is refused.
            Assert.Equal("A document link type given does not exist.", Refusal(oProjects.ManageDocLinkTypes(LinkTypes(1, 60199))));

            // Cross-referencing turned off: the project's drawing references (no LINK_TYPE) and those kept by file name go; a typed link stays.
            TestSession.Query("INSERT INTO DOC_INFO (IDOC_ID, ORDER_ID) VALUES (67120, {0}::int), (67121, {0}::int) RETURNING IDOC_ID", iOrderId.ToString());
            // 67120 links to 67121 with no LINK_TYPE, and 67121 links back to 67120 with LINK_TYPE
            // 1.
            TestSession.Query("INSERT INTO DOC_INFO_LINKS (IDOC_ID, INT_REV_NO, X_IDOC_ID, X_INT_REV_NO, LINK_TYPE) VALUES (67120, 0, 67121, 0, NULL), (67121, 0, 67120, 0, 1) RETURNING IDOC_ID");
            TestSession.Query("INSERT INTO DOC_INFO_LINKS_PRESERV (ID, PARENT_FILE_NAME, LINK_FILE_NAME, ORDER_ID) VALUES (67120, 'a.dwg', 'b.dwg', {0}::int) RETURNING ID", iOrderId.ToString());
            // XREF_ENABLED is set to 1 so the call below turns cross-referencing from on to off.
            TestSession.Query("UPDATE ORDER_MASTER SET XREF_ENABLED = 1 WHERE ORDER_ID = {0}::int RETURNING ORDER_ID", iOrderId.ToString());
            // The input carries no link type rows, only XREF_ENABLED 0.
            Assert.True(oProjects.ManageDocLinkTypes(LinkTypes(0)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // For each link left on the two documents, joins its IDOC_ID with the count of the
            // project's DOC_INFO_LINKS_PRESERV rows. "67121 0" means the typed link from 67121
            // alone remains and the row kept by file name is gone.
            Assert.Equal("67121 0", TestSession.Scalar("SELECT string_agg(L.IDOC_ID || ' ' || coalesce((SELECT count(*) FROM DOC_INFO_LINKS_PRESERV WHERE ORDER_ID = {0}::int), -1), '|') FROM DOC_INFO_LINKS L WHERE L.IDOC_ID IN (67120, 67121)", iOrderId.ToString()));
        }

        /// <summary>
        /// The lifecycle of a project created from the start. Two statuses of the lifecycle status master (each on a revision
        /// series) are added through ManageLifecycle and read back by GetProjectDetails; a status the master lacks and a status given
        /// again are refused; a status is changed; ManageGroupWiseLCSForProject gives a status to a user group and takes it back, read back
        /// by GetGroupWiseLCSForProject (a status the project lacks is refused); AddOrderLifecycleDistributionOption puts two users on a
        /// status's distribution (one already on it is refused) and ManageOrderLifecycleDistributionOption with only a removal takes one off; two document templates are given to the project through ManageDocTemplates (one
        /// that does not exist is refused) and one is taken off again; likewise two numbering templates through
        /// ManageNumberingTemplate (one on it already, one given twice and one that does not exist are refused). An unused status is removed; one a
        /// document holds is refused.
        /// </summary>
        [Fact]
        public void LifecycleGroupWiseStatusesAndTemplatesOfAProjectAreReadBack()
        {
            CBaton oBaton = ProjectTests.SignedIn(60110);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(60110, oBaton), TestSession.Unique("P19"));
            CProjects oProjects = new CProjects(ref oBaton);
            // Two statuses go into master 40 through the master engine.
            ProjectTests.AddedMaster(oBaton, 40, ("STATUS_CODE", "L60111"), ("STATUS_DESC", "For review"));
            ProjectTests.AddedMaster(oBaton, 40, ("STATUS_CODE", "L60112"), ("STATUS_DESC", "For construction"));
            // The group code comes from the insert's RETURNING clause, so it is whatever
            // USER_GROUP_MSTR assigns; later expected strings are built from it.
            string sGroup = TestSession.Scalar("INSERT INTO USER_GROUP_MSTR (GROUP_NAME) VALUES ('G60110') RETURNING GROUP_CODE").ToString();
            // Document templates 60111 and 60112 are inserted into TEMPLATE_HEADER for
            // ManageDocTemplates.
            TestSession.Query("INSERT INTO TEMPLATE_HEADER (TEMPLATE_ID, TEMPLATE_NAME, TEMPLATE_CATEGORY_ID) VALUES (60111, 'T60111', 1), (60112, 'T60112', 1) RETURNING TEMPLATE_ID");
            // Like Read in the test above, but each row is turned into text by the given function
            // before sorting and joining.
            string Read(CEnumerator.Project.ProjectProperties eSection, string sTable, Func<DataRow, string> fnRow)
            {
                DataSet oDetails = null;
                Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { eSection }));
                return string.Join("|", oDetails.Tables[sTable].Rows.Cast<DataRow>().Select(fnRow).OrderBy(x => x));
            }
            string Refusal(ReturnCode eResult)
            {
                Assert.NotEqual(ReturnCode.Success, eResult);
                return oBaton.Messages[oBaton.Messages.Count - 1].ToString();
            }

            // Builds one ADD_LCS row per code on the revision series of the project level, read
            // from DP_LEVEL_PROJECT for node 60110, with USE_EXISTING_REV_SERIES 0.
            DataSet Lifecycle(params string[] asCodes)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageLifecycle(), iOrderId);
                foreach (string sCode in asCodes)
                {
                    DataRow oRow = oInput.Tables["ADD_LCS"].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["STATUS_CODE"] = sCode;
                    oRow["REV_SERIES_ID"] = TestSession.Scalar("SELECT PROJECT_REVISION_SERIES_ID FROM DP_LEVEL_PROJECT WHERE GENO_KEY = 60110");
                    oRow["USE_EXISTING_REV_SERIES"] = 0;
                    oInput.Tables["ADD_LCS"].Rows.Add(oRow);
                }
                return oInput;
            }
            Assert.True(oProjects.ManageLifecycle(Lifecycle("L60111", "L60112")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("L60111 For review|L60112 For construction", Read(CEnumerator.Project.ProjectProperties.Lcs, "LCS_DETAILS", r => r["STATUS_CODE"] + " " + r["STATUS_DESC"]));
            // L60199 is not in the master, so it is refused.
            Assert.Equal("A lifecycle status code given is not valid: it is not in the lifecycle status master, or, to change or remove, not on the project.", Refusal(oProjects.ManageLifecycle(Lifecycle("L60199"))));
            // L60111 is already on the project.
            Assert.Equal("A lifecycle status code is given twice, or is already on the project.", Refusal(oProjects.ManageLifecycle(Lifecycle("L60111"))));
            DataSet oChange = ProjectTests.ProjectInput(oProjects.GetSchemaManageLifecycle(), iOrderId);
            DataRow oChanged = oChange.Tables["UPDATE_LCS"].NewRow();
            oChanged["PROCESS_ID"] = 1;
            oChanged["STATUS_CODE"] = "L60112";
            oChanged["STATUS_DESC"] = "Issued for construction";
            oChanged["AGING_DAYS"] = 7;
            oChange.Tables["UPDATE_LCS"].Rows.Add(oChanged);
            Assert.True(oProjects.ManageLifecycle(oChange) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // L60111 has no AGING_DAYS, so its text ends in a trailing space: "L60111 For review
            // ". L60112 shows its new description and 7.
            Assert.Equal("L60111 For review |L60112 Issued for construction 7", Read(CEnumerator.Project.ProjectProperties.Lcs, "LCS_DETAILS", r => r["STATUS_CODE"] + " " + r["STATUS_DESC"] + " " + r["AGING_DAYS"]));
            // Two changes naming the same revision series are taken, and a fractional effort is kept (CProjects.ValidateManageLifecycle.cs, .31.cs).
            oChange = ProjectTests.ProjectInput(oProjects.GetSchemaManageLifecycle(), iOrderId);
            foreach (string sCode in new[] { "L60111", "L60112" })
            {
                oChanged = oChange.Tables["UPDATE_LCS"].NewRow();
                (oChanged["PROCESS_ID"], oChanged["STATUS_CODE"], oChanged["ESTIMATED_EFFORT"]) = (1, sCode, "2.5");
                // Here REV_SERIES_ID is given as text, and both rows name the same series.
                oChanged["REV_SERIES_ID"] = TestSession.Scalar("SELECT PROJECT_REVISION_SERIES_ID FROM DP_LEVEL_PROJECT WHERE GENO_KEY = 60110").ToString();
                oChange.Tables["UPDATE_LCS"].Rows.Add(oChanged);
            }
            Assert.True(oProjects.ManageLifecycle(oChange) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The expected "2.50" shows the stored effort keeps the fraction and reads back with
            // two decimal places.
            Assert.Equal("2.50|2.50", TestSession.Scalar("SELECT string_agg(ESTIMATED_EFFORT::text, '|') FROM ORDER_LCS WHERE ORDER_ID = {0}::int", iOrderId.ToString()).ToString());

            // One positional row: 1, the status code, and the group from USER_GROUP_MSTR.
            DataSet GroupWise(string sTable, string sCode)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageGroupWiseLCSForProject(), iOrderId);
                oInput.Tables[sTable].Rows.Add(1, sCode, sGroup);
                return oInput;
            }
            // GetGroupWiseLCSForProject, called with an empty second argument, returns one
            // LCS_DETAILS row per status with its code, group code and IS_EXISTS. A status with no
            // group shows an empty group and 0, so "L60112  0" has two spaces.
            string GroupWiseRead()
            {
                DataSet oLinks = null;
                Assert.Equal(ReturnCode.Success, oProjects.GetGroupWiseLCSForProject(iOrderId, "", ref oLinks));
                return string.Join("|", oLinks.Tables["LCS_DETAILS"].Rows.Cast<DataRow>().Select(r => r["STATUS_CODE"] + " " + r["GROUP_CODE"] + " " + r["IS_EXISTS"]));
            }
            oBaton.Messages.Clear();
            Assert.True(oProjects.ManageGroupWiseLCSForProject(GroupWise("INPUT_LCS_GRP_ADD", "L60111")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // A successful add leaves no message on the baton.
            Assert.Empty(oBaton.Messages);
            Assert.Equal("L60111 " + sGroup + " 1|L60112  0", GroupWiseRead());
            // L60199 was never a status of the project.
            Assert.Equal("The life cycle status is not a status of the project.", Refusal(oProjects.ManageGroupWiseLCSForProject(GroupWise("INPUT_LCS_GRP_ADD", "L60199"))));
            DataSet oNoGroup = GroupWise("INPUT_LCS_GRP_ADD", "L60112");
            // Group 987654 replaces the valid group on the row.
            oNoGroup.Tables["INPUT_LCS_GRP_ADD"].Rows[0]["GROUP_CODE"] = 987654;
            Assert.Equal("A user group given does not exist.", Refusal(oProjects.ManageGroupWiseLCSForProject(oNoGroup)));
            // A project whose ORDER_STATUS is in progress (OrderStatuses.InProgress) takes no change of its group-wise statuses.
            object oStatus = TestSession.Scalar("UPDATE ORDER_MASTER SET ORDER_STATUS = 2 WHERE ORDER_ID = {0}::int RETURNING (SELECT ORDER_STATUS FROM ORDER_MASTER WHERE ORDER_ID = {0}::int)", iOrderId.ToString());
            Assert.Equal("A project in progress cannot be changed here.", Refusal(oProjects.ManageGroupWiseLCSForProject(GroupWise("INPUT_LCS_GRP_ADD", "L60112"))));
            // Restores the saved status. A NULL original turns into empty text through ToString,
            // and nullif turns that back into NULL.
            TestSession.Query("UPDATE ORDER_MASTER SET ORDER_STATUS = nullif({1}, '')::int WHERE ORDER_ID = {0}::int RETURNING ORDER_ID", iOrderId.ToString(), oStatus.ToString());
            Assert.True(oProjects.ManageGroupWiseLCSForProject(GroupWise("INPUT_LCS_GRP_REMOVE", "L60111")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // After the removal, neither status has a group.
            Assert.Equal("L60111  0|L60112  0", GroupWiseRead());

            string sUser = TestSession.Unique("U19");
            // User 60119 is inserted and put on ORDER_RESOURCES by SQL, so it can be placed on a
            // status's distribution.
            TestSession.Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME) VALUES (60119, {0}, {0}) RETURNING USER_ID", sUser);
            TestSession.Query("INSERT INTO ORDER_RESOURCES (ORDER_ID, LOGIN_NAME) VALUES ({0}::int, {1}) RETURNING ORDER_ID", iOrderId.ToString(), sUser);
            // Distribution list 60110 is inserted for the distribution rows to name.
            TestSession.Query("INSERT INTO DISTRIBUTION_LIST_MSTR (DIST_LIST_ID, DIST_LIST_CODE) VALUES (60110, 'DL60110') RETURNING DIST_LIST_ID");
            // Builds one row per login for status L60112 and list 60110. USER_TYPE is set to 1
            // only when the named table has that column, so one helper serves both the add table
            // and the remove table.
            DataSet Distribution(string sTable, params string[] asLogins)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageOrderLifecycleDistributionOption(), iOrderId);
                foreach (string sLogin in asLogins)
                {
                    DataRow oRow = oInput.Tables[sTable].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["LOGIN_NAME"] = sLogin;
                    oRow["STATUS_CODE"] = "L60112";
                    oRow["DIST_LIST_ID"] = 60110;
                    if (oInput.Tables[sTable].Columns.Contains("USER_TYPE"))
                    {
                        oRow["USER_TYPE"] = 1;
                    }
                    oInput.Tables[sTable].Rows.Add(oRow);
                }
                return oInput;
            }
            string Distributed() => string.Join("|", Read(CEnumerator.Project.ProjectProperties.LcsDistListUser, "LCS_DIST_OPTION_USER_DTL", r => r["STATUS_CODE"] + " " + r["LOGIN_NAME"]));
            // Adding ADMIN and the new user puts both on L60112's distribution.
            Assert.True(oProjects.AddOrderLifecycleDistributionOption(Distribution("INPUT_ADD_LCS_DIST_OPTION_USERS", "ADMIN", sUser)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("L60112 ADMIN|L60112 " + sUser, Distributed());
            // ADMIN is already on the distribution, so adding them again is refused.
            Assert.Equal("A user is already on the distribution of this lifecycle status.", Refusal(oProjects.AddOrderLifecycleDistributionOption(Distribution("INPUT_ADD_LCS_DIST_OPTION_USERS", "ADMIN"))));
            // The input holds only a removal, and ManageOrderLifecycleDistributionOption takes
            // ADMIN off.
            Assert.True(oProjects.ManageOrderLifecycleDistributionOption(Distribution("INPUT_REMOVE_LCS_DIST_OPTION_USERS", "ADMIN")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("L60112 " + sUser, Distributed());

            // One positional row (1, template id) per template in the named table.
            DataSet Templates(string sTable, params int[] aiTemplates)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageDocTemplates(), iOrderId);
                foreach (int iTemplate in aiTemplates)
                {
                    oInput.Tables[sTable].Rows.Add(1, iTemplate);
                }
                return oInput;
            }
            Assert.True(oProjects.ManageDocTemplates(Templates("ADD_DOC_TEMPLATES", 60111, 60112)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("60111|60112", Read(CEnumerator.Project.ProjectProperties.TransmittalLetters, "TEMPLATE_DETAILS", r => r["TEMPLATE_ID"].ToString()));
            // 60199 is not in TEMPLATE_HEADER.
            Assert.Equal("A document template given does not exist, or, to remove, is not on the project.", Refusal(oProjects.ManageDocTemplates(Templates("ADD_DOC_TEMPLATES", 60199))));
            Assert.True(oProjects.ManageDocTemplates(Templates("REMOVE_DOC_TEMPLATES", 60111)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("60112", Read(CEnumerator.Project.ProjectProperties.TransmittalLetters, "TEMPLATE_DETAILS", r => r["TEMPLATE_ID"].ToString()));

            // Numbering templates 60111 and 60112 go into NGEN_TEMPLATE_MASTER; their ids match
            // the document template ids but belong to a separate table.
            TestSession.Query("INSERT INTO NGEN_TEMPLATE_MASTER (TEMPLATE_ID, TEMPLATE_CODE) VALUES (60111, 'N60111'), (60112, 'N60112') RETURNING TEMPLATE_ID");
            DataSet Numbering(string sTable, params int[] aiTemplates)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageNumberingTemplate(), iOrderId);
                foreach (int iTemplate in aiTemplates)
                {
                    DataRow oRow = oInput.Tables[sTable].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["DOC_NUM_TEMPLATE_ID"] = iTemplate;
                    oInput.Tables[sTable].Rows.Add(oRow);
                }
                return oInput;
            }
            Assert.True(oProjects.ManageNumberingTemplate(Numbering("ADD_DOC_NUM_TEMPLATE", 60111, 60112)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Both come back with IS_INTERNAL_TYPE 1, though the input does not set that column.
            Assert.Equal("60111 1|60112 1", Read(CEnumerator.Project.ProjectProperties.DocNum, "DOC_NUM_TEMPLATES", r => r["DOC_NUM_TEMPLATE_ID"] + " " + r["IS_INTERNAL_TYPE"]));
            Assert.Equal("A numbering template given is already on the project.", Refusal(oProjects.ManageNumberingTemplate(Numbering("ADD_DOC_NUM_TEMPLATE", 60111))));
            Assert.Equal("A numbering template given does not exist, or, to remove, is not on the project.", Refusal(oProjects.ManageNumberingTemplate(Numbering("ADD_DOC_NUM_TEMPLATE", 60199))));
            Assert.True(oProjects.ManageNumberingTemplate(Numbering("REMOVE_DOC_NUM_TEMPLATE", 60111)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // 60111 was just removed, yet naming it twice in one call is refused with the "already
            // on the project" message, so a repeat within one input counts as already on it.
            Assert.Equal("A numbering template given is already on the project.", Refusal(oProjects.ManageNumberingTemplate(Numbering("ADD_DOC_NUM_TEMPLATE", 60111, 60111))));
            Assert.Equal("60112 1", Read(CEnumerator.Project.ProjectProperties.DocNum, "DOC_NUM_TEMPLATES", r => r["DOC_NUM_TEMPLATE_ID"] + " " + r["IS_INTERNAL_TYPE"]));

            // Builds a REMOVE_LCS row for one status code.
            DataSet Removal(string sCode)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageLifecycle(), iOrderId);
                DataRow oRow = oInput.Tables["REMOVE_LCS"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["STATUS_CODE"] = sCode;
                oInput.Tables["REMOVE_LCS"].Rows.Add(oRow);
                return oInput;
            }
            Assert.True(oProjects.ManageLifecycle(Removal("L60111")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("L60112", Read(CEnumerator.Project.ProjectProperties.Lcs, "LCS_DETAILS", r => r["STATUS_CODE"].ToString()));
            // A document of the project that holds L60112 blocks its removal; the read that
            // follows shows the status is still there.
            TestSession.Query("INSERT INTO DOC_INFO (IDOC_ID, ORDER_ID, LCS_CODE) VALUES (63110, {0}::int, 'L60112') RETURNING IDOC_ID", iOrderId.ToString());
            Assert.Equal("A lifecycle status to remove is held by documents of the project; it cannot be removed.", Refusal(oProjects.ManageLifecycle(Removal("L60112"))));
            Assert.Equal("L60112", Read(CEnumerator.Project.ProjectProperties.Lcs, "LCS_DETAILS", r => r["STATUS_CODE"].ToString()));
        }

        /// <summary>
        /// Two file paths of a project, added through ManageFilePath (operation 1), are read back by GetFilePath; the same
        /// path again is refused; one is changed (operation 3) and the other removed (operation 2).
        /// </summary>
        [Fact]
        public void FilePathsOfAProjectAreAddedChangedAndRemoved()
        {
            CBaton oBaton = ProjectTests.SignedIn(60120);
            // This project comes from PlanningTests.PutProject rather than being created from the
            // start.
            int iOrderId = PlanningTests.PutProject(60120, "SET-60120");
            CProjects oProjects = new CProjects(ref oBaton);
            // A single INPUT_MAIN row in positional form: 1, the project, the path, the operation,
            // and the path id (DBNull.Value for an add).
            DataSet FilePath(int iOperation, string sPath, object oId)
            {
                DataSet oInput = oProjects.GetSchemaManageFilePath();
                oInput.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId, sPath, iOperation, oId);
                return oInput;
            }
            // GetFilePath is called with null; its first table is filtered with DataTable.Select
            // to rows of this project before the paths are joined.
            string Paths()
            {
                DataSet oPaths = null;
                Assert.Equal(ReturnCode.Success, oProjects.GetFilePath(ref oPaths, null));
                return string.Join("|", oPaths.Tables[0].Select("ORDER_ID = " + iOrderId).Select(r => r["FILE_PATH"].ToString()));
            }
            Assert.True(oProjects.ManageFilePath(FilePath(1, @"\\files\p60120\a", DBNull.Value)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oProjects.ManageFilePath(FilePath(1, @"\\files\p60120\b", DBNull.Value)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(@"\\files\p60120\a|\\files\p60120\b", Paths());
            // Adding path a again is refused, and the last message names the duplicate.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageFilePath(FilePath(1, @"\\files\p60120\a", DBNull.Value)));
            Assert.Equal("The project already has this file path.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());
            // The lowest id is changed to path c and the highest id is then removed. The final
            // read showing c alone proves these were two different rows.
            string sFirst = TestSession.Scalar("SELECT ORDER_FILE_PATH_ID FROM ORDER_FILE_PATH WHERE ORDER_ID = {0}::int ORDER BY ORDER_FILE_PATH_ID LIMIT 1", iOrderId.ToString()).ToString();
            Assert.True(oProjects.ManageFilePath(FilePath(3, @"\\files\p60120\c", sFirst)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The removal passes an empty path and the id taken by max() over the project's paths.
            Assert.True(oProjects.ManageFilePath(FilePath(2, "", TestSession.Scalar("SELECT max(ORDER_FILE_PATH_ID) FROM ORDER_FILE_PATH WHERE ORDER_ID = {0}::int", iOrderId.ToString()))) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(@"\\files\p60120\c", Paths());
        }

        /// <summary>
        /// Two documents and two correspondences attached to a project through ManageDocument and ManageCorrespondence
        /// are read back by GetProjectDetails; a document that does not exist and a correspondence attached again are refused; one
        /// of each is detached again, and the group caption of the correspondence left is renamed.
        /// </summary>
        [Fact]
        public void DocumentsAndCorrespondenceAttachedToAProjectAreReadBack()
        {
            CBaton oBaton = ProjectTests.SignedIn(60140);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(60140, oBaton), TestSession.Unique("P19"));
            CProjects oProjects = new CProjects(ref oBaton);
            // Four documents of the project: D60141 at revision 0, D60142 at revision 1, and
            // C60143 and C60144, which back the correspondence rows inserted next.
            TestSession.Query("INSERT INTO DOC_INFO (IDOC_ID, DOC_NO, ORDER_ID, INT_REV_NO) VALUES (60141, 'D60141', {0}::int, 0), (60142, 'D60142', {0}::int, 1), (60143, 'C60143', {0}::int, 0), (60144, 'C60144', {0}::int, 0) RETURNING IDOC_ID", iOrderId.ToString());
            TestSession.Query("INSERT INTO DOC_CORRESPONDENCE (CORR_ID, IDOC_ID) VALUES (60143, 60143), (60144, 60144) RETURNING CORR_ID");
            DataTable Read(CEnumerator.Project.ProjectProperties eSection, string sTable)
            {
                DataSet oDetails = null;
                Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { eSection }));
                return oDetails.Tables[sTable];
            }
            string Refusal(ReturnCode eResult)
            {
                Assert.NotEqual(ReturnCode.Success, eResult);
                return oBaton.Messages[oBaton.Messages.Count - 1].ToString();
            }

            DataSet Documents(string sTable, params int[] aiDocuments)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageDocument(), iOrderId);
                foreach (int iDocument in aiDocuments)
                {
                    oInput.Tables[sTable].Rows.Add(1, iDocument);
                }
                return oInput;
            }
            // Rows are joined in the order they come back, each as document number and revision;
            // no sort is applied.
            string Attached() => string.Join("|", Read(CEnumerator.Project.ProjectProperties.Documents, "DOC_DETAILS").Rows.Cast<DataRow>().Select(r => r["DOC_NO"] + " " + r["INT_REV_NO"]));
            Assert.True(oProjects.ManageDocument(Documents("ATTACH_DOCUMENT", 60141, 60142)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("D60141 0|D60142 1", Attached());
            // 60199 is not in DOC_INFO, so it is refused.
            Assert.Equal("A document given does not exist, or is already attached to the project.", Refusal(oProjects.ManageDocument(Documents("ATTACH_DOCUMENT", 60199))));
            Assert.True(oProjects.ManageDocument(Documents("DETACH_DOCUMENT", 60141)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("D60142 1", Attached());

            DataSet Correspondence(string sTable, params object[] aoRows)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageCorrespondence(), iOrderId);
                foreach (object oCorrespondence in aoRows)
                {
                    // Each correspondence row is 1, the id, and group caption "Letters".
                    oInput.Tables[sTable].Rows.Add(1, oCorrespondence, "Letters");
                }
                return oInput;
            }
            string Correspondences() => string.Join("|", Read(CEnumerator.Project.ProjectProperties.Correspondence, "CORRESPONDENCE_DETAILS").Rows.Cast<DataRow>().Select(r => r["CORR_ID"] + " " + r["GROUP_CAPTION"]));
            Assert.True(oProjects.ManageCorrespondence(Correspondence("ATTACH_CORRESPONDENCE", 60143, 60144)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("60143 Letters|60144 Letters", Correspondences());
            // 60143 is already attached, so attaching it again is refused.
            Assert.Equal("A correspondence given is already attached to the project.", Refusal(oProjects.ManageCorrespondence(Correspondence("ATTACH_CORRESPONDENCE", 60143))));
            Assert.True(oProjects.ManageCorrespondence(Correspondence("DETACH_CORRESPONDENCE", 60143)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("60144 Letters", Correspondences());
            DataSet oRename = ProjectTests.ProjectInput(oProjects.GetSchemaManageCorrespondence(), iOrderId);
            // The update row renames caption "Letters" to "Letters in"; 60144, the one still
            // attached, shows the new caption.
            oRename.Tables["UPDATE_CORRESPONDENCE"].Rows.Add(1, "Letters", "Letters in");
            Assert.True(oProjects.ManageCorrespondence(oRename) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("60144 Letters in", Correspondences());
        }

        /// <summary>
        /// ManageGenealogy gives two genealogy levels, each with a workflow team, to a project, read back by GetProjectDetails;
        /// a level already on the project and a level that does not exist are refused; one is changed to another team and removed.
        /// </summary>
        [Fact]
        public void GenealogyOfAProjectIsAddedChangedAndRemoved()
        {
            CBaton oBaton = ProjectTests.SignedIn(63120);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(63120, oBaton), TestSession.Unique("P19G"));
            CProjects oProjects = new CProjects(ref oBaton);
            // Two genealogy levels, both object 0 at level 1, are inserted, along with two
            // workflow teams below.
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION) VALUES (63121, 0, 1, 'D63121', 'Drawings'), (63122, 0, 1, 'D63122', 'Reports') RETURNING GENO_KEY");
            TestSession.Query("INSERT INTO WF_TEAM_MST (WF_TEAM_ID, WF_ID, WF_TEAM_NAME) VALUES (63121, 1, 'T63121'), (63122, 1, 'T63122') RETURNING WF_TEAM_ID");
            // Writes ORDER_GENO_ID only when the named table has it, and GENO_KEY with WF_TEAM_ID
            // only when the table has GENO_KEY, so one helper serves add, change and removal.
            DataSet Genealogy(string sTable, object oGenoId, int iGenoKey, int iTeam)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageGenealogy(), iOrderId);
                DataRow oRow = oInput.Tables[sTable].NewRow();
                oRow["PROCESS_ID"] = 1;
                if (oInput.Tables[sTable].Columns.Contains("ORDER_GENO_ID"))
                {
                    oRow["ORDER_GENO_ID"] = oGenoId;
                }
                if (oInput.Tables[sTable].Columns.Contains("GENO_KEY"))
                {
                    oRow["GENO_KEY"] = iGenoKey;
                    oRow["WF_TEAM_ID"] = iTeam;
                }
                oInput.Tables[sTable].Rows.Add(oRow);
                return oInput;
            }
            DataRow[] Read()
            {
                DataSet oDetails = null;
                Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.Genealogy }));
                // Rows are sorted by GENO_KEY, so index 0 is level 63121 and index 1 is level
                // 63122.
                return oDetails.Tables["GENEALOGY_DETAILS"].Rows.Cast<DataRow>().OrderBy(r => r["GENO_KEY"]).ToArray();
            }
            string Refusal(ReturnCode eResult)
            {
                Assert.NotEqual(ReturnCode.Success, eResult);
                return oBaton.Messages[oBaton.Messages.Count - 1].ToString();
            }
            Assert.True(oProjects.ManageGenealogy(Genealogy("ADD_GENEALOGY", null, 63121, 63121)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oProjects.ManageGenealogy(Genealogy("ADD_GENEALOGY", null, 63122, 63121)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("63121 63121 Drawings|63122 63121 Reports", string.Join("|", Read().Select(r => r["GENO_KEY"] + " " + r["WF_TEAM_ID"] + " " + r["LEVEL_DESCRIPTION"])));
            // 63121 is already on the project; giving it again with the other team is refused.
            Assert.Equal("A genealogy level is given twice, or is already on the project, with the same lifecycle status.", Refusal(oProjects.ManageGenealogy(Genealogy("ADD_GENEALOGY", null, 63121, 63122))));
            // Level 63199 was never inserted.
            Assert.Equal("A genealogy level given does not exist.", Refusal(oProjects.ManageGenealogy(Genealogy("ADD_GENEALOGY", null, 63199, 63121))));
            // The ORDER_GENO_ID of level 63122, which the update moves to team 63122.
            object oSecond = Read()[1]["ORDER_GENO_ID"];
            Assert.True(oProjects.ManageGenealogy(Genealogy("UPDATE_GENEALOGY", oSecond, 63122, 63122)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("63121 63121|63122 63122", string.Join("|", Read().Select(r => r["GENO_KEY"] + " " + r["WF_TEAM_ID"])));
            // The removal names level 63121 by its ORDER_GENO_ID; the 0 values fill GENO_KEY and
            // WF_TEAM_ID only if the remove table has those columns.
            Assert.True(oProjects.ManageGenealogy(Genealogy("REMOVE_GENEALOGY", Read()[0]["ORDER_GENO_ID"], 0, 0)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("63122", string.Join("|", Read().Select(r => r["GENO_KEY"])));
        }

        /// <summary>An input without its tables is refused by each settings entry with a message that says so.</summary>
        [Fact]
        public void SettingsGivenNoInputTablesAreRefusedWithTheirMessages()
        {
            // No project is created; each entry is refused before any project is needed.
            CBaton oBaton = ProjectTests.SignedIn(69740);
            CProjects oProjects = new CProjects(ref oBaton);
            // Method groups are converted to Func<DataSet, ReturnCode>, each paired with the exact
            // first message it must leave.
            foreach ((Func<DataSet, ReturnCode> Entry, string sMessage) in new (Func<DataSet, ReturnCode>, string)[]
            {
                (oProjects.BulkImportArea, "The request failed: The input is missing or not valid: give the project (ORDER_ID) and the rows of its tables."),
                (oProjects.ManageGroupWiseLCSForProject, "The request failed: The input is missing: give the project (ORDER_ID) and the tables of its group-wise lifecycle statuses."),
                (oProjects.ManageTranstype, "The transmittal types could not be saved: The input is missing or not valid: give the project (ORDER_ID) and the tables of GetSchemaManageTranstype."),
                (oProjects.ManageTransTypeLCS, "The input is missing: give the project (ORDER_ID)."),
                (oProjects.ManageFileMatchingOption, "The request failed: The input is missing or not valid: give the project (ORDER_ID) and the tables of its file matching options."),
                (oProjects.RemoveOrderLifecycleDistributionOption, "The lifecycle distribution could not be changed: The input is missing or not valid: give the project (ORDER_ID) and the distribution tables."),
            })
            {
                // Cleared for each entry, so Messages[0] is that entry's own message.
                oBaton.Messages.Clear();
                // new DataSet() holds no tables at all, not even INPUT_MAIN.
                Assert.NotEqual(ReturnCode.Success, Entry(new DataSet()));
                Assert.Equal(sMessage, oBaton.Messages[0].ToString());
            }
        }
    }
}
