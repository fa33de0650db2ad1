/*
 * Tests for project transmittal type set-up in CProjects, run against a database that each test
 * seeds through raw SQL with TestSession or CDBManager. Each test signs in through ProjectTests,
 * gets or creates a project order id, fills the DataSet shape a GetSchema method returns, passes
 * it to the matching Manage, Add or Remove method, and checks the ReturnCode. Results are then
 * read back through GetProjectDetails or a Get method and joined into strings, so row order
 * counts. Messages on the shared CBaton pile up across calls, so they are cleared before any check
 * that must see only the newest refusal.
 */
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
    /// <summary>Project transmittal set-up: a group-wise transmittal type for a type the project has not set up is refused.</summary>
    public class ProjectTransmittalSetupTests
    {
        [Fact]
        public void GroupWiseTransmittalTypeNotSetUpForTheProjectIsRefused()
        {
            // The baton is passed by ref into every CDBManager and CProjects built from it, and
            // its Messages list is where refusals are read from further down.
            CBaton oBaton = ProjectTests.SignedIn(8450);
            int iOrderId = PlanningTests.PutProject(84500, "TRN-84500");
            // The project gets only the type TRA, so the TRX asked for below is missing from the
            // project's types and the call has a reason to refuse.
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL { Query = "INSERT INTO ORDER_TRANSMITTAL_TYPES (ORDER_ID, TRANS_TYPE_CODE) VALUES ({0}, 'TRA')", Parameter = new List<string> { iOrderId.ToString() } } });
            CProjects oProjects = new CProjects(ref oBaton);

            DataSet oInput = oProjects.GetSchemaManageGroupWiseTransmittalTypeForProject();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            // The row is filled by position (process id, type code, group code), so it must follow
            // the column order of the schema's INPUT_TRANS_TYPE_CODE_ADD table.
            oInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows.Add(1, "TRX", 1);
            ReturnCode eResult = oProjects.ManageGroupWiseTransmittalTypeForProject(oInput);

            // The joined messages double as the assertion's failure text, so a wrong return code
            // shows what the call reported.
            string sMessages = string.Join(" | ", oBaton.Messages);
            Assert.True(eResult == ReturnCode.Failure, sMessages);
            Assert.Contains("The transmittal type TRX is not set up for the project.", sMessages);
        }

        /// <summary>
        /// Two transmittal types set up on a project created from the start through ManageTranstype are read back by
        /// GetProjectDetails (TRANSMITTAL_DETAILS), one is changed (a change the project's Xchange incoming type may not take is refused), a mail template and Xchange origins are set on them and taken off (an origin given twice is refused), and a status code of the project's lifecycle given to both through ManageTransTypeLCS
        /// is read back (TRANS_TYPE_LCS_DTL), and each given to a user group (ManageGroupWiseTransmittalTypeForProject, ManageGroupWiseSubmittalTypeForProject for the submittal type), the transmittal type taken from it again (ManageGroupWiseTransTypeForProject); a type removed through ManageTranstype is gone from those reads (removed again, refused); a type named twice in one request is refused.
        /// </summary>
        [Fact]
        public void TransmittalTypesSetUpForAProjectAreReadBack()
        {
            CBaton oBaton = ProjectTests.SignedIn(41000);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(41000, oBaton), TestSession.Unique("P20"));
            string sCode = TestSession.Unique("T");
            // Ids above those the counters (CONFIG_TRANSMITTAL, CONFIG_NGEN) give out, so types and templates created later through the entries never meet them.
            TestSession.Query("INSERT INTO TRANSMITTAL_TYPE_MSTR (TRANS_TYPE_ID, TRANS_CODE, TRANS_DESC, CATEGORY) VALUES ((SELECT greatest(coalesce(max(TRANS_TYPE_ID), 0), 900000000) + 1 FROM TRANSMITTAL_TYPE_MSTR), {0}, {0}, 1), ((SELECT greatest(coalesce(max(TRANS_TYPE_ID), 0), 900000000) + 2 FROM TRANSMITTAL_TYPE_MSTR), {1}, {1}, 0) RETURNING TRANS_TYPE_ID", sCode + "A", sCode + "B");
            // The template id is found the same way as the type ids: on an empty table coalesce
            // gives 0, greatest lifts it to 900000000, and the new id is 900000001. It comes back
            // as text and is parsed where a number is needed.
            string sTemplate = TestSession.Scalar("INSERT INTO NGEN_TEMPLATE_MASTER (TEMPLATE_ID, TEMPLATE_CODE) VALUES ((SELECT greatest(coalesce(max(TEMPLATE_ID), 0), 900000000) + 1 FROM NGEN_TEMPLATE_MASTER), {0}) RETURNING TEMPLATE_ID", sCode).ToString();
            CProjects oProjects = new CProjects(ref oBaton);
            // Builds one ManageTranstype request with an ADD_TRANS_TYPE row for each code given,
            // all with the same numbering template and 7 aging days. Passing the same code twice
            // is how the final step gets its duplicate refusal.
            DataSet Types(params string[] asCodes)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageTranstype(), iOrderId);
                foreach (string sType in asCodes)
                {
                    DataRow oRow = oInput.Tables["ADD_TRANS_TYPE"].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["TRANS_TYPE_CODE"] = sType;
                    oRow["NUM_TEMPLATE_ID"] = int.Parse(sTemplate);
                    oRow["AGING_DAYS"] = 7;
                    oInput.Tables["ADD_TRANS_TYPE"].Rows.Add(oRow);
                }
                return oInput;
            }

            // Both types go in one request. The read below expects them back in the order A then
            // B.
            Assert.True(oProjects.ManageTranstype(Types(sCode + "A", sCode + "B")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataSet oDetails = null;
            // The out DataSet is reused by each read, and later steps take ids out of the last one
            // read, so each read must come before the step that uses it.
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.ResponseLetters }));
            Assert.Equal(sCode + "A|" + sCode + "B", string.Join("|", oDetails.Tables["TRANSMITTAL_DETAILS"].Rows.Cast<DataRow>().Select(r => r["TRANS_TYPE_CODE"].ToString())));
            // Builds an update with rows for both types. Only A gets the named column set. B's row
            // carries just its code and template, which shows how an update treats columns it is
            // not given.
            DataSet Change(string sColumn, string sValue)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageTranstype(), iOrderId);
                DataRow oRow = oInput.Tables["UPDATE_TRANS_TYPE"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["TRANS_TYPE_CODE"] = sCode + "A";
                oRow["NUM_TEMPLATE_ID"] = sTemplate;
                oRow[sColumn] = sValue;
                oInput.Tables["UPDATE_TRANS_TYPE"].Rows.Add(oRow);
                oRow = oInput.Tables["UPDATE_TRANS_TYPE"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["TRANS_TYPE_CODE"] = sCode + "B";
                oRow["NUM_TEMPLATE_ID"] = sTemplate;
                oInput.Tables["UPDATE_TRANS_TYPE"].Rows.Add(oRow);
                return oInput;
            }
            Assert.True(oProjects.ManageTranstype(Change("AGING_DAYS", "12")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.ResponseLetters }));
            // A went from 7 to 12. B's update row had no AGING_DAYS, and B still reads 7, so a
            // column left unset in an update keeps its stored value.
            Assert.Equal("12|7", string.Join("|", oDetails.Tables["TRANSMITTAL_DETAILS"].Rows.Cast<DataRow>().Select(r => r["AGING_DAYS"].ToString())));
            // The project's Xchange incoming type may not require a revision for external agency documents.
            TestSession.Query("UPDATE ORDER_MASTER SET XCHANGE_INCOMING_TRANS_TYPE_CODE = {1} WHERE ORDER_ID = {0}::int RETURNING ORDER_ID", iOrderId.ToString(), sCode + "A");
            // With A now the project's Xchange incoming type, a plain aging change on it still
            // passes. Only the revision flag below is refused, which shows the check looks at that
            // column and not at every update.
            Assert.True(oProjects.ManageTranstype(Change("AGING_DAYS", "15")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageTranstype(Change("REV_REQ_EXT_AGENCY_DOCS", "1")));
            Assert.Contains("The project's Xchange incoming transmittal type cannot require a revision for external agency documents.", oBaton.Messages.Select(m => m.ToString()));
            // Clearing here keeps the refusal just checked from satisfying a later Contains on an
            // unrelated call.
            oBaton.Messages.Clear();

            // A mail template and two Xchange origins on a type, read back; an origin given again is refused; the template and an origin are taken off.
            DataSet oSettings = ProjectTests.ProjectInput(oProjects.GetSchemaManageTranstype(), iOrderId);
            // Mail template row by position: process id, type code, mail operation, template id.
            // MAIL_TMPL_ID later reads back as 67120.
            oSettings.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows.Add(1, sCode + "A", (int)CEnumerator.Mail.MailOperationList.ORDER_RESUBMISSION, 67120);
            // Distribution options are checked against the project's types read with the mail templates.
            oSettings.Tables["ADD_TRANS_DISTRIBUTION_OPTION"].Rows.Add(1, sCode + "A", 1, 0);
            // Two distribution options on A, given by document type and need-reference flag: type
            // 1 with 0 and type 2 with 1. Type 1 is taken off later, and the check there expects
            // only "2 1" to remain.
            oSettings.Tables["ADD_TRANS_DISTRIBUTION_OPTION"].Rows.Add(1, sCode + "A", 2, 1);
            oSettings.Tables["ADD_TRANS_TYPE_EXCHANGE_ORIGIN"].Rows.Add(1, sCode + "A", 67120);
            oSettings.Tables["ADD_TRANS_TYPE_EXCHANGE_ORIGIN"].Rows.Add(1, sCode + "B", 67121);
            Assert.True(oProjects.ManageTranstype(oSettings) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Reads the mail templates and then the Xchange origins, joined as "code id". It also
            // refreshes the shared oDetails that the removal step below takes its row ids from.
            string Settings()
            {
                Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.ResponseLetters, CEnumerator.Project.ProjectProperties.TransTypeExchangeOrigin }));
                return string.Join("|", oDetails.Tables["ORDER_TRANS_TYPE_MAIL_TMPL"].Rows.Cast<DataRow>().Select(r => r["TRANS_TYPE_CODE"] + " " + r["MAIL_TMPL_ID"]).Concat(oDetails.Tables["TRANS_TYPE_EXCHANGE_ORIGIN"].Rows.Cast<DataRow>().Select(r => r["TRANS_TYPE_CODE"] + " " + r["ORIGIN_ID"])));
            }
            // First comes the single mail template on A (A 67120), then the origins A 67120 and B
            // 67121, in that order.
            Assert.Equal(sCode + "A 67120|" + sCode + "A 67120|" + sCode + "B 67121", Settings());
            oSettings = ProjectTests.ProjectInput(oProjects.GetSchemaManageTranstype(), iOrderId);
            // Origin 67120 is already on A, so giving it to B breaks the rule that an origin goes
            // to at most one type of the project.
            oSettings.Tables["ADD_TRANS_TYPE_EXCHANGE_ORIGIN"].Rows.Add(1, sCode + "B", 67120);
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageTranstype(oSettings));
            Assert.Contains("The Xchange origin is already given to a transmittal type of the project.", oBaton.Messages.Select(m => m.ToString()));
            oSettings = ProjectTests.ProjectInput(oProjects.GetSchemaManageTranstype(), iOrderId);
            // The mail template row is removed by its ORDER_TRANS_TYPE_MAIL_TMPL_ID, taken from
            // the read just before, while the origin is removed by its origin id alone.
            oSettings.Tables["REMOVE_TRANS_TYPE_MAIL_TMPL"].Rows.Add(1, oDetails.Tables["ORDER_TRANS_TYPE_MAIL_TMPL"].Rows[0]["ORDER_TRANS_TYPE_MAIL_TMPL_ID"]);
            oSettings.Tables["REMOVE_TRANS_TYPE_EXCHANGE_ORIGIN"].Rows.Add(1, 67120);
            Assert.True(oProjects.ManageTranstype(oSettings) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Only B's origin is left. A's mail template and origin are both gone.
            Assert.Equal(sCode + "B 67121", Settings());
            oBaton.Messages.Clear();

            // Numbering blocks on the types: added, read back (TRANS_AUTO_GEN_VALUES), one changed and the other taken off with a distribution option.
            oSettings = ProjectTests.ProjectInput(oProjects.GetSchemaManageTranstype(), iOrderId);
            // Block rows by position: process id, type code, block id, start serial number. A gets
            // 67130 from 5 and B gets 67131 from 9.
            oSettings.Tables["ADD_TRANS_AUTO_GEN_VALUES"].Rows.Add(1, sCode + "A", 67130, 5);
            oSettings.Tables["ADD_TRANS_AUTO_GEN_VALUES"].Rows.Add(1, sCode + "B", 67131, 9);
            Assert.True(oProjects.ManageTranstype(oSettings) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Reads TRANS_AUTO_GEN_VALUES and refreshes oDetails, whose BLK_RESERVE_ID values the
            // change step below needs.
            string Blocks()
            {
                Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.ResponseLetters }));
                return string.Join("|", oDetails.Tables["TRANS_AUTO_GEN_VALUES"].Rows.Cast<DataRow>().Select(r => r["TRANS_TYPE_CODE"] + " " + r["BLK_ID"] + " " + r["START_SERIAL_NO"] + " " + r["NUM_TEMPLATE_ID"]));
            }
            // NUM_TEMPLATE_ID on each block equals the template given to the types when they were
            // added, even though the block rows named no template.
            Assert.Equal(sCode + "A 67130 5 " + sTemplate + "|" + sCode + "B 67131 9 " + sTemplate, Blocks());
            oSettings = ProjectTests.ProjectInput(oProjects.GetSchemaManageTranstype(), iOrderId);
            // Row 0 is A's block, as the order checked just above shows. Its start serial goes
            // from 5 to 20, and row 1 (B's block) is removed in the same request.
            oSettings.Tables["UPDATE_TRANS_AUTO_GEN_VALUES"].Rows.Add(1, oDetails.Tables["TRANS_AUTO_GEN_VALUES"].Rows[0]["BLK_RESERVE_ID"], 20);
            oSettings.Tables["REMOVE_TRANS_AUTO_GEN_VALUES"].Rows.Add(1, oDetails.Tables["TRANS_AUTO_GEN_VALUES"].Rows[1]["BLK_RESERVE_ID"]);
            oSettings.Tables["REMOVE_TRANS_DISTRIBUTION_OPTION"].Rows.Add(1, sCode + "A", 1);
            Assert.True(oProjects.ManageTranstype(oSettings) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(sCode + "A 67130 20 " + sTemplate, Blocks());
            // After type 1 is removed, only A's document type 2 with need-reference 1 remains, so
            // string_agg returns the single pair "2 1".
            Assert.Equal("2 1", TestSession.Scalar("SELECT string_agg(DOC_TYPE || ' ' || NEED_REF_DOC, '|') FROM ORDER_TRANS_DISTRIBUTION_OPTION WHERE ORDER_ID = {0}::int", iOrderId.ToString()).ToString());

            // The status must exist in the master and be on the project's lifecycle (ORDER_LCS)
            // before ManageTransTypeLCS can give it to the types.
            TestSession.Query("INSERT INTO LIFECYCLE_STATUS_MASTER (STATUS_CODE) VALUES ({0}) RETURNING STATUS_CODE", sCode + "S");
            TestSession.Query("INSERT INTO ORDER_LCS (ORDER_ID, STATUS_CODE) VALUES ({0}::int, {1}) RETURNING ORDER_ID", iOrderId.ToString(), sCode + "S");
            DataSet oLcs = ProjectTests.ProjectInput(oProjects.GetSchemaManageTransTypeLCS(), iOrderId);
            // LCS rows by position: process id, status code, type code. Both types get the same
            // status.
            oLcs.Tables["ADD_TRANS_TYPE_LCS"].Rows.Add(1, sCode + "S", sCode + "A");
            oLcs.Tables["ADD_TRANS_TYPE_LCS"].Rows.Add(1, sCode + "S", sCode + "B");
            Assert.True(oProjects.ManageTransTypeLCS(oLcs) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.TransTypeLcs }));
            Assert.Equal(sCode + "A " + sCode + "S|" + sCode + "B " + sCode + "S", string.Join("|", oDetails.Tables["TRANS_TYPE_LCS_DTL"].Rows.Cast<DataRow>().Select(r => r["TRANS_TYPE_CODE"] + " " + r["STATUS_CODE"])));

            // The group code comes back from RETURNING as text and is parsed for each group-wise
            // row.
            string sGroup = TestSession.Scalar("INSERT INTO USER_GROUP_MSTR (GROUP_NAME, GROUP_DESC) VALUES ({0}, {0}) RETURNING GROUP_CODE", sCode).ToString();
            DataSet oGroupWise = oProjects.GetSchemaManageGroupWiseTransmittalTypeForProject();
            oGroupWise.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            // B is given to the group through the transmittal entry and A through the submittal
            // entry, so both group-wise paths are covered.
            oGroupWise.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows.Add(1, sCode + "B", int.Parse(sGroup));
            Assert.True(oProjects.ManageGroupWiseTransmittalTypeForProject(oGroupWise) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            oGroupWise = oProjects.GetSchemaManageGroupWiseSubmittalTypeForProject();
            oGroupWise.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            oGroupWise.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows.Add(1, sCode + "A", int.Parse(sGroup));
            Assert.True(oProjects.ManageGroupWiseSubmittalTypeForProject(oGroupWise) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The same request, with its rows already added, is sent again with only the group
            // code changed to one not in USER_GROUP_MSTR, so the only new fault is the missing
            // group.
            oGroupWise.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows[0]["GROUP_CODE"] = 999999;
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageGroupWiseSubmittalTypeForProject(oGroupWise));
            Assert.Contains("The user group given does not exist.", oBaton.Messages.Select(m => m.ToString()));
            // Both read the group-wise types as they were (GetGroupWiseTransmittalTypeForProject / GetGroupWiseSubmittalTypeForProject) for the log.
            Assert.DoesNotContain(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("SQL bank"));
            // ... and log each change on the project (TT9Management, 43; the old rows' IS_EXISTS tells an assignment already made).
            Assert.Equal("2", TestSession.Scalar("SELECT COUNT(*) FROM ORDER_OPERATION_LOG WHERE OBJECT_ID = {0}::int AND OPERATION_TYPE = 43 AND DESCRIPTION LIKE '%' || {1} || '%'", iOrderId.ToString(), sCode).ToString());
            // Both types now show the group in TRANSMITTAL_DETAILS, the one given as a submittal
            // type as well as the one given as a transmittal type.
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.ResponseLetters }));
            Assert.Equal(sGroup + "|" + sGroup, string.Join("|", oDetails.Tables["TRANSMITTAL_DETAILS"].Rows.Cast<DataRow>().Select(r => r["GROUP_CODE"].ToString())));
            oGroupWise = oProjects.GetSchemaManageGroupWiseTransTypeForProject();
            oGroupWise.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            // Removes B from the group through the third group-wise entry, which takes remove
            // rows.
            oGroupWise.Tables["INPUT_TRANS_TYPE_CODE_REMOVE"].Rows.Add(1, sCode + "B", int.Parse(sGroup));
            Assert.True(oProjects.ManageGroupWiseTransTypeForProject(oGroupWise) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.ResponseLetters }));
            // The expected "group|" means A keeps its group and B's GROUP_CODE now reads as an
            // empty string.
            Assert.Equal(sGroup + "|", string.Join("|", oDetails.Tables["TRANSMITTAL_DETAILS"].Rows.Cast<DataRow>().Select(r => r["GROUP_CODE"].ToString())));
            // Z is added to a request that still holds B's remove row. Z was never set up for the
            // project, so the whole request is refused.
            oGroupWise.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows.Add(1, sCode + "Z", int.Parse(sGroup));
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageGroupWiseTransTypeForProject(oGroupWise));
            Assert.Contains("The transmittal type " + sCode + "Z is not set up for the project.", oBaton.Messages.Select(m => m.ToString()));
            // With the project id swapped for one that does not exist, the messages are cleared so
            // that only this call's refusal is checked.
            oGroupWise.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] = 999999;
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageGroupWiseTransTypeForProject(oGroupWise));
            Assert.Contains("The project does not exist.", oBaton.Messages.Select(m => m.ToString()));

            // Type A (with its block, option, LCS status and submittal group) removed: gone from the project's types, LCS and group-wise reads; removed again, refused.
            string Submittals()
            {
                DataSet oSubmittals = null;
                // The submittal read shows A before its removal and nothing after it, which checks
                // that removing a type also takes its submittal group.
                Assert.Equal(ReturnCode.Success, oProjects.GetGroupWiseSubmittalTypeForProject(iOrderId, "ADMIN", ref oSubmittals));
                return string.Join("|", oSubmittals.Tables["SUBMITTAL_TYPE_DETAILS"].Rows.Cast<DataRow>().Select(r => r["TRANS_TYPE_CODE"]));
            }
            Assert.Equal(sCode + "A", Submittals());
            DataSet oRemove = ProjectTests.ProjectInput(oProjects.GetSchemaManageTranstype(), iOrderId);
            // A still carries its block, its type-2 distribution option, its LCS status and its
            // submittal group at this point.
            oRemove.Tables["REMOVE_TRANS_TYPE"].Rows.Add(1, sCode + "A");
            oBaton.Messages.Clear();
            Assert.True(oProjects.ManageTranstype(oRemove) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.ResponseLetters, CEnumerator.Project.ProjectProperties.TransTypeLcs }));
            Assert.Equal(sCode + "B", string.Join("|", oDetails.Tables["TRANSMITTAL_DETAILS"].Rows.Cast<DataRow>().Select(r => r["TRANS_TYPE_CODE"])));
            Assert.Equal(sCode + "B", string.Join("|", oDetails.Tables["TRANS_TYPE_LCS_DTL"].Rows.Cast<DataRow>().Select(r => r["TRANS_TYPE_CODE"])));
            // No block rows remain: B's was removed earlier and A's went with the type.
            Assert.Equal(0, oDetails.Tables["TRANS_AUTO_GEN_VALUES"].Rows.Count);
            Assert.Equal("", Submittals());
            // The same request sent again names a type the project no longer has, so it is
            // refused.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageTranstype(oRemove));
            Assert.Contains("A transmittal type is not in the transmittal type master, or is not set up for the project.", oBaton.Messages.Select(m => m.ToString()));

            // C is not set up yet, so naming it twice in one request is the only cause of this
            // refusal.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageTranstype(Types(sCode + "C", sCode + "C")));
            Assert.Contains("A transmittal type is named twice, or is already set up for the project.", oBaton.Messages.Select(m => m.ToString()));
        }

        /// <summary>
        /// Two project resources put on a transmittal type's distribution (AddOrderTransTypeDistributionList, on the shape of
        /// GetSchemaManageTransTypeDistributionList) are read back by GetProjectDetails (TRANS_TYPE_DIST_USER_DTL); a user put on it
        /// twice is refused; one is taken off again through ManageOrderTransTypeDistributionList and the other through
        /// RemoveOrderTransTypeDistributionList. Two users put on the project's internal tender distribution list
        /// (ManageTenderInternalDistributionList) are read back (TENDER_INT_DIST_LIST) and one given twice is refused.
        /// </summary>
        [Fact]
        public void TransmittalTypeAndTenderDistributionListsOfAProjectAreReadBack()
        {
            CBaton oBaton = ProjectTests.SignedIn(51000);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(51000, oBaton), TestSession.Unique("P20"));
            CProjects oProjects = new CProjects(ref oBaton);
            string sType = TestSession.Unique("D");
            // The type is put straight into the project's types, with no master row and no
            // ManageTranstype call.
            TestSession.Query("INSERT INTO ORDER_TRANSMITTAL_TYPES (ORDER_ID, TRANS_TYPE_CODE) VALUES ({0}::int, {1}) RETURNING ORDER_ID", iOrderId.ToString(), sType);
            // Same id scheme as the templates in the test above: an empty table gives 900000001.
            string sList = TestSession.Scalar("INSERT INTO DISTRIBUTION_LIST_MSTR (DIST_LIST_ID, DIST_LIST_CODE) VALUES ((SELECT greatest(coalesce(max(DIST_LIST_ID), 0), 900000000) + 1 FROM DISTRIBUTION_LIST_MSTR), {0}) RETURNING DIST_LIST_ID", sType).ToString();
            string[] asUsers = { TestSession.Unique("U20"), TestSession.Unique("U20") };
            // The user ids are kept for the tender list, which takes ids. The transmittal
            // distribution below takes login names.
            List<string> oUserIds = asUsers.Select(s => TestSession.Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ({0}, {0}) RETURNING USER_ID", s).ToString()).ToList();
            DataSet oResources = ProjectTests.ResourcesInput(oProjects, iOrderId, asUsers);
            // The users are made project resources first, and the distribution rows below then
            // name them by login.
            Assert.True(oProjects.ManageResource(oResources) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Builds a distribution request for sType, one row per login, in the given table. Only
            // tables with a USER_TYPE column also get type 1, one copy and serial numbers 1, 2 and
            // so on. That lets the same helper fill remove tables, which lack those columns.
            DataSet Distribution(string sTable, params string[] asLogins)
            {
                DataSet oInput = oProjects.GetSchemaManageTransTypeDistributionList();
                oInput.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
                int iSerial = 1;
                foreach (string sLogin in asLogins)
                {
                    DataRow oRow = oInput.Tables[sTable].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["TRANS_TYPE_CODE"] = sType;
                    oRow["LOGIN_NAME"] = sLogin;
                    oRow["DIST_LIST_ID"] = int.Parse(sList);
                    if (oInput.Tables[sTable].Columns.Contains("USER_TYPE"))
                    {
                        oRow["USER_TYPE"] = 1;
                        oRow["USER_SL_NO"] = iSerial++;
                        oRow["NO_OF_COPIES"] = 1;
                    }
                    oInput.Tables[sTable].Rows.Add(oRow);
                }
                return oInput;
            }
            string Distributed()
            {
                DataSet oDetails = null;
                Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.TransTypeDistUser }));
                return string.Join("|", oDetails.Tables["TRANS_TYPE_DIST_USER_DTL"].Rows.Cast<DataRow>().Select(r => r["TRANS_TYPE_CODE"] + " " + r["LOGIN_NAME"]));
            }

            Assert.True(oProjects.AddOrderTransTypeDistributionList(Distribution("INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION", asUsers[0], asUsers[1])) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(sType + " " + asUsers[0] + "|" + sType + " " + asUsers[1], Distributed());
            oBaton.Messages.Clear();
            // Re-adding the first user through ManageOrderTransTypeDistributionList is refused
            // just as a direct add would be.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageOrderTransTypeDistributionList(Distribution("INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION", asUsers[0])));
            Assert.Contains("A user is already on this distribution of the transmittal type.", oBaton.Messages.Select(m => m.ToString()));
            // The same refusal through UpdateProject, on its own shape for the distribution.
            DataSet oRevised = ProjectTests.ProjectInput(oProjects.GetSchemaUpdateProject((int)CEnumerator.CopyProjectUpdateType.TransTypeDistributionList), iOrderId);
            // Merge copies the rows of the helper's table into the UpdateProject shape's table of
            // the same name, so the same duplicate reaches UpdateProject.
            oRevised.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Merge(Distribution("INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION", asUsers[0]).Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"]);
            Assert.NotEqual(ReturnCode.Success, oProjects.UpdateProject(oRevised));
            DataSet oNoProcess = Distribution("INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION", asUsers[0]);
            // A remove row with no PROCESS_ID is refused, and the read right after shows both
            // users still on the distribution.
            oNoProcess.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows[0]["PROCESS_ID"] = System.DBNull.Value;
            Assert.NotEqual(ReturnCode.Success, oProjects.RemoveOrderTransTypeDistributionList(oNoProcess));
            Assert.Equal(sType + " " + asUsers[0] + "|" + sType + " " + asUsers[1], Distributed());
            oBaton.Messages.Clear();
            // One user is removed through the manage entry and the other through the remove entry,
            // and each read shows the list getting shorter.
            Assert.True(oProjects.ManageOrderTransTypeDistributionList(Distribution("INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION", asUsers[0])) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(sType + " " + asUsers[1], Distributed());
            Assert.True(oProjects.RemoveOrderTransTypeDistributionList(Distribution("INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION", asUsers[1])) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("", Distributed());

            DataSet Tender(params string[] asIds)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageTenderInternalDistributionList(), iOrderId);
                foreach (string sId in asIds)
                {
                    // Tender rows by position: process id, user id parsed from text.
                    oInput.Tables["ADD_TENDER_INT_DIST_LIST"].Rows.Add(1, int.Parse(sId));
                }
                return oInput;
            }
            Assert.True(oProjects.ManageTenderInternalDistributionList(Tender(oUserIds[0], oUserIds[1])) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataSet oTender = null;
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oTender, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.TenderIntDistList }));
            // The list is read back by login name although it was written by user id, in the order
            // the ids were given.
            Assert.Equal(asUsers[0] + "|" + asUsers[1], string.Join("|", oTender.Tables["TENDER_INT_DIST_LIST"].Rows.Cast<DataRow>().Select(r => r["LOGIN_NAME"].ToString())));
            oBaton.Messages.Clear();
            // The second user is already on the tender list from the first call, so this add is
            // refused.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageTenderInternalDistributionList(Tender(oUserIds[1])));
            Assert.Contains("A user is already on the project's internal tender distribution list.", oBaton.Messages.Select(m => m.ToString()));
        }
    }
}
