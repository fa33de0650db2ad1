/*
 * Tests how CProjects keeps a project's staff and structure. Each test signs in through
 * ProjectTests.SignedIn and creates a project with ProjectTests.CreatedProject. It then builds
 * input DataSets from the matching GetSchema method through ProjectTests.ProjectInput and calls a
 * Manage entry. It reads the outcome back through GetProjectDetails (via Details) or straight from
 * the database through TestSession. The CBaton given by ref to CProjects is the one whose Messages
 * are asserted, so where Clear is called decides which earlier messages a Contains check can still
 * see. Ids come from fixed ranges per test, so rows inserted by one test do not meet another's.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using ProjectProperties = Wrench_Shared.CEnumerator.Project.ProjectProperties;

namespace PelvaNix.Tests
{
    /// <summary>A project's staff and structure (CProjects.ManageResource, ManageUserRoles, ManageProjectUserGroup, ManageSystem, ManageArea, BulkImportArea, ManageOrderViewResources, ReleaseArea, RevokeArea).</summary>
    public class ProjectResourceTests
    {
        /// <summary>
        /// Reads one section of a project's details as ADMIN. GetProjectDetails is asked for just
        /// the one property, and its success is asserted with the baton's messages joined by " | "
        /// as the failure text. The named table of the filled DataSet is returned; DataSet.Tables
        /// with an unknown name gives null, so a wrong table name shows up later as a null
        /// reference rather than here.
        /// </summary>
        static DataTable Details(CProjects oProjects, CBaton oBaton, int iOrderId, ProjectProperties eProperty, string sTable)
        {
            // Starts as null and is filled through GetProjectDetails' ref parameter.
            DataSet oDetails = null;
            Assert.True(oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<ProjectProperties> { eProperty }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            return oDetails.Tables[sTable];
        }

        /// <summary>
        /// Two users made resources of a project created from the start, and two systems and two areas added to it, are read
        /// back by GetProjectDetails; a user that does not exist and an area code in use are refused; an area is changed (not to
        /// the code of another); two more are imported in bulk (a code in use is refused on its row); the two users are made view
        /// resources (not twice) and one taken off again; the areas are released and revoked.
        /// </summary>
        [Fact]
        public void ResourcesSystemsAndAreasAddedToAProjectAreReadBack()
        {
            // The signed-in user and the project node come from id range 19100, and the project
            // code is made by TestSession.Unique with prefix P18.
            CBaton oBaton = ProjectTests.SignedIn(19100);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(19100, oBaton), TestSession.Unique("P18"));
            CProjects oProjects = new CProjects(ref oBaton);
            // Two logins with the same prefix; both are expected in the staff list, so the test
            // relies on TestSession.Unique giving them different values.
            string[] asUsers = { TestSession.Unique("R18"), TestSession.Unique("R18") };
            // Fixed ids of this test's range: CreateUser takes its ids from another source than USER_MSTR's own sequence.
            for (int i = 0; i < asUsers.Length; i++)
            {
                // The id is passed as text in {1} and cast in SQL, so the loop gives user ids
                // 19110 and 19111; the login also serves as the user name.
                TestSession.Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME) VALUES ({1}::int, {0}, {0}) RETURNING USER_ID", asUsers[i], (19110 + i).ToString());
            }

            // The read-back uses Contains, so other resources the project may have had from its
            // creation do not affect the check.
            DataSet oResources = ProjectTests.ResourcesInput(oProjects, iOrderId, asUsers);
            Assert.True(oProjects.ManageResource(oResources) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            List<string> oStaff = Details(oProjects, oBaton, iOrderId, ProjectProperties.Members, "ORDER_RESOURCES").Rows.Cast<DataRow>().Select(r => r["LOGIN_NAME"].ToString()).ToList();
            Assert.Contains(asUsers[0], oStaff);
            Assert.Contains(asUsers[1], oStaff);

            // A fresh input for the same project with a single ADD row naming a login that was
            // never inserted into USER_MSTR; the return must be Failure exactly, not just anything
            // other than Success.
            oResources = ProjectTests.ProjectInput(oProjects.GetSchemaManageResource(), iOrderId);
            DataRow oUnknown = oResources.Tables["ADD_ORDER_RESOURCES"].NewRow();
            oUnknown["PROCESS_ID"] = 1;
            oUnknown["LOGIN_NAME"] = TestSession.Unique("NOBODY");
            oResources.Tables["ADD_ORDER_RESOURCES"].Rows.Add(oUnknown);
            Assert.Equal(ReturnCode.Failure, oProjects.ManageResource(oResources));
            Assert.Contains("A user given as a project resource does not exist.", oBaton.Messages.Select(m => m.ToString()));

            // Two external contacts are put on the project and one taken off again (its mail map cleared, RESOURCE #15/#16).
            oResources = ProjectTests.ProjectInput(oProjects.GetSchemaManageResource(), iOrderId);
            // Each external contact gets a name, Ext1 or Ext2, and an address built from a unique
            // string.
            foreach (string sName in new[] { "Ext1", "Ext2" })
            {
                DataRow oRow = oResources.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["EMAIL_NAME"] = sName;
                // Spaces are taken out of the unique string so the address holds none.
                oRow["EMAIL_ADDRESS"] = TestSession.Unique("x").Replace(" ", "") + "@example.com";
                oResources.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows.Add(oRow);
            }
            // Messages left by the refused call above are cleared, so a failure text here shows
            // only what this call reported.
            oBaton.Messages.Clear();
            Assert.True(oProjects.ManageResource(oResources) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataTable oExternal = Details(oProjects, oBaton, iOrderId, ProjectProperties.Members, "ORDER_RESOURCES_EXT");
            // Names are sorted before joining so the check does not depend on the order in which
            // ORDER_RESOURCES_EXT rows come back.
            Assert.Equal("Ext1|Ext2", string.Join("|", oExternal.Rows.Cast<DataRow>().Select(r => r["EMAIL_NAME"].ToString()).OrderBy(s => s)));
            oResources = ProjectTests.ProjectInput(oProjects.GetSchemaManageResource(), iOrderId);
            // Positional values in the table's column order: 1, then the EMAIL_ADDRESS_ID of the
            // Ext1 row, found with a DataTable.Select filter on the rows just read.
            oResources.Tables["REMOVE_ORDER_RESOURCES_EXTERNAL"].Rows.Add(1, oExternal.Select("EMAIL_NAME = 'Ext1'")[0]["EMAIL_ADDRESS_ID"]);
            Assert.True(oProjects.ManageResource(oResources) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // One row is expected to be left, so no sort is needed.
            Assert.Equal("Ext2", string.Join("|", Details(oProjects, oBaton, iOrderId, ProjectProperties.Members, "ORDER_RESOURCES_EXT").Rows.Cast<DataRow>().Select(r => r["EMAIL_NAME"].ToString())));

            // Two part groups with fixed ids of this test's range are inserted by SQL;
            // ManageSystem refers to them by SYSTEM_CODE.
            TestSession.Query("INSERT INTO PART_GROUP_MSTR (GROUP_ID, GROUP_CODE, GROUP_DESC) VALUES (19101, 'S19101', 'System 19101'), (19102, 'S19102', 'System 19102') RETURNING GROUP_ID");
            DataSet oSystems = ProjectTests.ProjectInput(oProjects.GetSchemaManageSystem(), iOrderId);
            foreach (string sCode in new[] { "S19101", "S19102" })
            {
                DataRow oRow = oSystems.Tables["ADD_SYSTEM"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["SYSTEM_CODE"] = sCode;
                // Each system is added with quantity 2.
                oRow["QTY"] = 2;
                oSystems.Tables["ADD_SYSTEM"].Rows.Add(oRow);
            }
            oBaton.Messages.Clear();
            Assert.True(oProjects.ManageSystem(oSystems) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The codes are read from SYSTEM_DETAILS and sorted, so the order of the two adds does
            // not matter.
            Assert.Equal("S19101|S19102", string.Join("|", Details(oProjects, oBaton, iOrderId, ProjectProperties.SystemTypes, "SYSTEM_DETAILS").Rows.Cast<DataRow>().Select(r => r["SYSTEM_CODE"].ToString()).OrderBy(s => s)));

            // Builds a new ManageArea input with one ADD_AREA row whose description is "Area "
            // plus the code, for example "Area A1" for A1. Each call returns a separate DataSet,
            // so the same code can be sent again.
            DataSet AreaInput(string sCode)
            {
                DataSet oAreas = ProjectTests.ProjectInput(oProjects.GetSchemaManageArea(), iOrderId);
                DataRow oRow = oAreas.Tables["ADD_AREA"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["AREA_CODE"] = sCode;
                oRow["AREA_DESCRIPTION"] = "Area " + sCode;
                oAreas.Tables["ADD_AREA"].Rows.Add(oRow);
                return oAreas;
            }
            // The two adds are joined with &&, so if adding A1 fails, A2 is not attempted and the
            // failure text shows the first error.
            Assert.True(oProjects.ManageArea(AreaInput("A1")) == ReturnCode.Success && oProjects.ManageArea(AreaInput("A2")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("A1|A2", string.Join("|", Details(oProjects, oBaton, iOrderId, ProjectProperties.Areas, "AREA_DETAILS").Rows.Cast<DataRow>().Select(r => r["AREA_CODE"].ToString()).OrderBy(s => s)));
            // A1 is added a second time and must be refused. Messages were not cleared, so the
            // Contains check searches every message on the baton so far.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageArea(AreaInput("A1")));
            Assert.Contains("The area code A1 is already used in the project.", oBaton.Messages.Select(m => m.ToString()));

            // Snapshot of the areas before any change. Its ORD_AREA_ID values stay valid after A2
            // is renamed, and sFirstArea is taken from it further on.
            DataTable oAreas = Details(oProjects, oBaton, iOrderId, ProjectProperties.Areas, "AREA_DETAILS");
            // Builds an UPDATE_AREA row for an existing area id with a new code and the
            // description "Changed " plus the code.
            DataSet AreaUpdate(string sId, string sCode)
            {
                DataSet oUpdate = ProjectTests.ProjectInput(oProjects.GetSchemaManageArea(), iOrderId);
                DataRow oRow = oUpdate.Tables["UPDATE_AREA"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["ORD_AREA_ID"] = sId;
                oRow["AREA_CODE"] = sCode;
                oRow["AREA_DESCRIPTION"] = "Changed " + sCode;
                oUpdate.Tables["UPDATE_AREA"].Rows.Add(oRow);
                return oUpdate;
            }
            // The id of A2, which the update below renames to A3.
            string sSecondArea = oAreas.Select("AREA_CODE = 'A2'")[0]["ORD_AREA_ID"].ToString();
            oBaton.Messages.Clear();
            Assert.True(oProjects.ManageArea(AreaUpdate(sSecondArea, "A3")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Each row becomes "code description" with " Area A1" cut out, so A1 reads "A1" and
            // the renamed area reads "A3 Changed A3". Sorted and joined, this shows that A1 kept
            // its description and A2 took both the new code and the new description.
            Assert.Equal("A1|A3 Changed A3", string.Join("|", Details(oProjects, oBaton, iOrderId, ProjectProperties.Areas, "AREA_DETAILS").Rows.Cast<DataRow>().Select(r => (r["AREA_CODE"] + " " + r["AREA_DESCRIPTION"]).Replace(" Area A1", "")).OrderBy(s => s)));
            // Renaming A3 to A1 would give two areas the same code. After the refusal, ORDER_AREA
            // is read directly to show the stored code is still A3.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageArea(AreaUpdate(sSecondArea, "A1")));
            Assert.Contains("An area code given to a changed area is already used by another area of the project.", oBaton.Messages.Select(m => m.ToString()));
            Assert.Equal("A3", TestSession.Scalar("SELECT AREA_CODE FROM ORDER_AREA WHERE ORD_AREA_ID = {0}::int", sSecondArea).ToString());

            // A role held on the project (ManageUserRoles) is made a resource of area A1, once though given twice (PROJECTS
            // #11/#12/#10@CProjects.ValidateManageArea); a role the user does not hold on the project is refused.
            TestSession.Query("INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_NAME) VALUES (68323, 'G68323') RETURNING GROUP_CODE");
            // ADMIN and the first new user become members of group 68323, so both can be given
            // that role on the project below.
            TestSession.Query("INSERT INTO USERS_IN_GROUP (GROUP_CODE, USER_ID, LOGIN_NAME) SELECT 68323, USER_ID, LOGIN_NAME FROM USER_MSTR WHERE LOGIN_NAME IN ('ADMIN', {0}) RETURNING GROUP_CODE", asUsers[0]);
            DataSet oRoles = ProjectTests.ProjectInput(oProjects.GetSchemaManageUserRoles(), iOrderId);
            foreach (string sLogin in new[] { "ADMIN", asUsers[0] })
            {
                DataRow oRole = oRoles.Tables["ADD_USER_ROLE"].NewRow();
                oRole["PROCESS_ID"] = 1;
                oRole["LOGIN_NAME"] = sLogin;
                oRole["USER_GROUP_ID"] = 68323;
                oRoles.Tables["ADD_USER_ROLE"].Rows.Add(oRole);
            }
            Assert.True(oProjects.ManageUserRoles(oRoles) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Lists the logins of ORDER_GROUP_RESOURCE in the Members section. Both the read and
            // the expected value are sorted ordinally, so culture rules cannot order mixed-case
            // logins differently on the two sides.
            string Roles() => string.Join("|", Details(oProjects, oBaton, iOrderId, ProjectProperties.Members, "ORDER_GROUP_RESOURCE").Rows.Cast<DataRow>().Select(r => r["LOGIN_NAME"].ToString()).OrderBy(s => s, System.StringComparer.Ordinal));
            Assert.Equal(string.Join("|", new[] { "ADMIN", asUsers[0] }.OrderBy(s => s, System.StringComparer.Ordinal)), Roles());
            // A user taken out of the group loses the role on the project (ManageProjectUserGroup, ManageProjects #2073); no name is refused.
            TestSession.Query("DELETE FROM USERS_IN_GROUP WHERE GROUP_CODE = 68323 AND LOGIN_NAME = {0} RETURNING GROUP_CODE", asUsers[0]);
            // ManageProjectUserGroup is given the login whose membership was just deleted;
            // afterwards ADMIN alone holds the role.
            Assert.True(oProjects.ManageProjectUserGroup(asUsers[0]) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("ADMIN", Roles());
            // An empty login is refused with Failure.
            Assert.Equal(ReturnCode.Failure, oProjects.ManageProjectUserGroup(""));
            // The id of A1 from the earlier snapshot; area A1 was not changed, so the id still
            // holds.
            string sFirstArea = oAreas.Select("AREA_CODE = 'A1'")[0]["ORD_AREA_ID"].ToString();
            DataSet AreaResource(int iGroup)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageArea(), iOrderId);
                // Positional ADD_AREA_RESOURCES row: 1, area A1, the given group, login ADMIN, and
                // a final 1.
                oInput.Tables["ADD_AREA_RESOURCES"].Rows.Add(1, sFirstArea, iGroup, "ADMIN", 1);
                return oInput;
            }
            Assert.True(oProjects.ManageArea(AreaResource(68323)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The same resource is sent again and its return code is not checked. The count that
            // follows must still be 1 row for ADMIN with group 68323 on A1.
            oProjects.ManageArea(AreaResource(68323));
            Assert.Equal("1", TestSession.Scalar("SELECT COUNT(*) FROM ORDER_AREA_RESOURCES WHERE ORD_AREA_ID = {0}::int AND LOGIN_NAME = 'ADMIN' AND USER_GROUP_ID = 68323", sFirstArea).ToString());
            // Group 68324 was never inserted, so the resource is refused.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageArea(AreaResource(68324)));
            Assert.Contains("A user or user group given for an area resource does not exist.", oBaton.Messages.Select(m => m.ToString()));

            // Builds a BulkImportArea input with one INPUT_AREA_DTL row per code, with
            // SL_NO_ORDER_AREA numbered from 1. For example, ("B1", "B2") gives serials 1 and 2.
            DataSet BulkAreas(params string[] asCodes)
            {
                DataSet oBulk = ProjectTests.ProjectInput(oProjects.GetSchemaBulkImportArea(), iOrderId);
                int iSerial = 1;
                foreach (string sCode in asCodes)
                {
                    DataRow oRow = oBulk.Tables["INPUT_AREA_DTL"].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["SL_NO_ORDER_AREA"] = iSerial++;
                    oRow["AREA_CODE"] = sCode;
                    oRow["AREA_DESCRIPTION"] = "Area " + sCode;
                    oBulk.Tables["INPUT_AREA_DTL"].Rows.Add(oRow);
                }
                return oBulk;
            }
            oBaton.Messages.Clear();
            Assert.True(oProjects.BulkImportArea(BulkAreas("B1", "B2")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The import adds to A1 and A3, giving four areas in all.
            Assert.Equal("A1|A3|B1|B2", string.Join("|", Details(oProjects, oBaton, iOrderId, ProjectProperties.Areas, "AREA_DETAILS").Rows.Cast<DataRow>().Select(r => r["AREA_CODE"].ToString()).OrderBy(s => s)));
            DataSet oAgain = BulkAreas("B1");
            // The return code is not asserted. The refusal is read from the first INPUT_MAIN row
            // of the input DataSet itself, where the call leaves _PROCESS_STATUS_ -1 and the
            // message for the code already in use.
            oProjects.BulkImportArea(oAgain);
            Assert.Equal("-1 The area code B1 is already used in the project.", oAgain.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] + " " + oAgain.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"]);
            DataSet oOrphan = BulkAreas("B3");
            // Serial 9 is named as parent, but this import has only serial 1, so the whole import
            // is refused.
            oOrphan.Tables["INPUT_AREA_DTL"].Rows[0]["PARENT_SL_NO_ORDER_AREA"] = 9;
            Assert.NotEqual(ReturnCode.Success, oProjects.BulkImportArea(oOrphan));
            Assert.Contains("An area names as its parent a serial number that no area of the import has.", oBaton.Messages.Select(m => m.ToString()));

            // Builds a ManageOrderViewResources input with one positional row (1, login) per login
            // in the named table, which is either the add table or the remove table.
            DataSet ViewResources(string sTable, params string[] asLogins)
            {
                DataSet oView = ProjectTests.ProjectInput(oProjects.GetSchemaManageOrderViewResources(), iOrderId);
                foreach (string sLogin in asLogins)
                {
                    oView.Tables[sTable].Rows.Add(1, sLogin);
                }
                return oView;
            }
            // Logins of VIEW_RESOURCES_DETAILS in the order they come back. The expected values
            // are sorted ordinally, so the check relies on the read returning them in that order.
            string Viewers() => string.Join("|", Details(oProjects, oBaton, iOrderId, ProjectProperties.ViewResources, "VIEW_RESOURCES_DETAILS").Rows.Cast<DataRow>().Select(r => r["LOGIN_NAME"].ToString()));
            Assert.True(oProjects.ManageOrderViewResources(ViewResources("ADD_ORDER_VIEW_RESOURCES", asUsers)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(string.Join("|", asUsers.OrderBy(s => s, System.StringComparer.Ordinal)), Viewers());
            // The first user is already a view resource, so adding them again is refused.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageOrderViewResources(ViewResources("ADD_ORDER_VIEW_RESOURCES", asUsers[0])));
            Assert.Contains("A user is given twice, or may already view the project.", oBaton.Messages.Select(m => m.ToString()));
            Assert.True(oProjects.ManageOrderViewResources(ViewResources("REMOVE_ORDER_VIEW_RESOURCES", asUsers[0])) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // After the removal, the second user is the only viewer left.
            Assert.Equal(asUsers[1], Viewers());

            // ReleaseArea and RevokeArea take only the order id. Each is checked through
            // AREA_RELEASED on ORDER_MASTER: 1 after release and 0 after revoke.
            Assert.True(oProjects.ReleaseArea(iOrderId) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("1", TestSession.Scalar("SELECT AREA_RELEASED FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iOrderId.ToString()).ToString());
            Assert.True(oProjects.RevokeArea(iOrderId) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("0", TestSession.Scalar("SELECT AREA_RELEASED FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iOrderId.ToString()).ToString());
        }

        /// <summary>A system added with a part (made through ManagePart) is updated keeping its part; its new quantity is read back.</summary>
        [Fact]
        public void SystemWithAPartIsUpdatedKeepingItsPart()
        {
            // A session token from id 19131 is used for the part calls, alongside the baton signed
            // in with 19130 for the project calls.
            string sToken = TestSession.Open(19131);
            (int iLevel, int iType, int iUnit) = PartTests.Prepare(sToken);
            CBaton oBaton = ProjectTests.SignedIn(19130);
            // ADMIN is given the part create right on the level returned by PartTests.Prepare
            // before the part is created on that level.
            TestSession.GrantOnNode(oBaton, iLevel, "ADMIN", (int)CEnumerator.Part.Security.CREATE);
            PartTests.Manage(sToken, new Wrench_DataContract.Part.PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.CREATE, PART_NO = TestSession.Unique("P"), PART_DESC = "Pump", GENO_KEY = iLevel, PART_TYPE_ID = iType, UOM_ID = iUnit, APPROVAL_MODE = 0 }, out Wrench_DataContract.Part.PartResponse oPart);
            // Single() requires the create response to hold exactly one part, whose id the system
            // row uses.
            int iPartId = oPart.OutputCreatePart.Single().PART_ID;
            // The project is created after the part, on a node from range 19130.
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(19130, oBaton), TestSession.Unique("P18"));
            CProjects oProjects = new CProjects(ref oBaton);
            TestSession.Query("INSERT INTO PART_GROUP_MSTR (GROUP_ID, GROUP_CODE, GROUP_DESC) VALUES (19130, 'S19130', 'System 19130') RETURNING GROUP_ID");
            DataSet oSystems = ProjectTests.ProjectInput(oProjects.GetSchemaManageSystem(), iOrderId);
            // Positional ADD_SYSTEM row: 1, the system code, the part id, a null, and quantity 2.
            oSystems.Tables["ADD_SYSTEM"].Rows.Add(1, "S19130", iPartId, null, 2);
            Assert.True(oProjects.ManageSystem(oSystems) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The project has this one system, so Rows[0] is its row; its ORD_SYS_ID is used for
            // the update.
            string sSystemId = Details(oProjects, oBaton, iOrderId, ProjectProperties.SystemTypes, "SYSTEM_DETAILS").Rows[0]["ORD_SYS_ID"].ToString();
            DataSet oUpdate = ProjectTests.ProjectInput(oProjects.GetSchemaManageSystem(), iOrderId);
            // Positional UPDATE_SYSTEM row that keeps the same part id and gives quantity "5" as
            // text.
            oUpdate.Tables["UPDATE_SYSTEM"].Rows.Add(1, sSystemId, iPartId, null, "5");
            Assert.True(oProjects.ManageSystem(oUpdate) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataRow oSystem = Details(oProjects, oBaton, iOrderId, ProjectProperties.SystemTypes, "SYSTEM_DETAILS").Rows[0];
            // QTY goes through Convert.ToInt32, so a decimal value still compares as 5. The
            // expected string is the part id, a space, and 5.
            Assert.Equal(iPartId + " 5", oSystem["PART_ID"] + " " + System.Convert.ToInt32(oSystem["QTY"]));
        }

        /// <summary>
        /// Area removal: of three areas added to a project created from the start, one set on a WBS task (the timeline)
        /// and one on a document revision are refused with their usage messages and stay; the unused one is removed through
        /// ManageArea and is gone from GetProjectDetails.
        /// </summary>
        [Fact]
        public void AnUnusedAreaIsRemovedAndAnAreaInUseIsRefused()
        {
            CBaton oBaton = ProjectTests.SignedIn(60130);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(60130, oBaton), TestSession.Unique("P18"));
            CProjects oProjects = new CProjects(ref oBaton);
            // Three areas, each added by its own ManageArea call.
            foreach (string sCode in new[] { "R1", "R2", "R3" })
            {
                DataSet oAreas = ProjectTests.ProjectInput(oProjects.GetSchemaManageArea(), iOrderId);
                DataRow oRow = oAreas.Tables["ADD_AREA"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["AREA_CODE"] = sCode;
                oRow["AREA_DESCRIPTION"] = "Area " + sCode;
                oAreas.Tables["ADD_AREA"].Rows.Add(oRow);
                Assert.True(oProjects.ManageArea(oAreas) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            }
            DataTable Areas() => Details(oProjects, oBaton, iOrderId, ProjectProperties.Areas, "AREA_DETAILS");
            // Finds an area's id with a DataTable.Select filter built from the code; the [0] index
            // assumes the code is on the project.
            string AreaId(string sCode) => Areas().Select("AREA_CODE = '" + sCode + "'")[0]["ORD_AREA_ID"].ToString();
            string sTimeline = AreaId("R1"), sRevision = AreaId("R2"), sUnused = AreaId("R3");
            // R1 is put on a WBS task and R2 on a document revision by direct inserts whose
            // AREACODE_ID holds the area id; R3 is left unused.
            TestSession.Query("INSERT INTO WBS_DETAILS (TASK_ID, WBS_ID, TASK_NAME, AREACODE_ID) VALUES (60130, 60130, 'Task in area R1', {0}::int) RETURNING TASK_ID", sTimeline);
            TestSession.Query("INSERT INTO DOC_INFO_REV (IDOC_ID, AREACODE_ID) VALUES (60130, {0}::int) RETURNING IDOC_ID", sRevision);
            DataSet Removal(string sAreaId)
            {
                DataSet oRemove = ProjectTests.ProjectInput(oProjects.GetSchemaManageArea(), iOrderId);
                DataRow oRow = oRemove.Tables["REMOVE_AREA"].NewRow();
                oRow["PROCESS_ID"] = 1;
                // Here ORD_AREA_ID is given as an int parsed from the text id.
                oRow["ORD_AREA_ID"] = int.Parse(sAreaId);
                oRemove.Tables["REMOVE_AREA"].Rows.Add(oRow);
                return oRemove;
            }

            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageArea(Removal(sTimeline)));
            Assert.Contains("An area is used in the timeline and cannot be removed.", oBaton.Messages.Select(m => m.ToString()));
            // The timeline refusal must not also carry the revision message, which shows each
            // usage is checked against its own area.
            Assert.DoesNotContain("An area is used in a revision and cannot be removed.", oBaton.Messages.Select(m => m.ToString()));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageArea(Removal(sRevision)));
            Assert.Contains("An area is used in a revision and cannot be removed.", oBaton.Messages.Select(m => m.ToString()));
            // After the two refused removals, all three areas remain, with SL_NO 1, 2 and 3.
            Assert.Equal("R1 1|R2 2|R3 3", string.Join("|", Areas().Rows.Cast<DataRow>().Select(r => r["AREA_CODE"] + " " + r["SL_NO"]).OrderBy(x => x)));

            oBaton.Messages.Clear();
            Assert.True(oProjects.ManageArea(Removal(sUnused)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Only R3 is removed; R1 and R2 are still on the project.
            Assert.Equal("R1|R2", string.Join("|", Areas().Rows.Cast<DataRow>().Select(r => r["AREA_CODE"].ToString()).OrderBy(x => x)));
        }

        /// <summary>
        /// Specialisations: two specialisations added to a project (one with an area and the project manager, a resource of the project) are
        /// stored each with its BOQ header; the same one added twice is refused; the resource's BOQ rights are changed; a removal
        /// takes the specialisation with its area, resource and BOQ.
        /// </summary>
        [Fact]
        public void SpecialisationsAddedToAProjectAreStoredChangedAndRemoved()
        {
            CBaton oBaton = ProjectTests.SignedIn(67980);
            int iNode = ProjectTests.ProjectNode(67980, oBaton);
            // ADMIN is given the BOQ create right on the project's node before the project is
            // created.
            TestSession.GrantOnNode(oBaton, iNode, "ADMIN", (int)CEnumerator.Project.Security.nCreateBOQ);
            // ManageOrderSpecialisation asks the edit right on the object type Order, which CheckSecurity takes as a right on the
            // project object type (master level, item 490).
            TestSession.GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.PROJECT, "ADMIN", (int)CEnumerator.Masters.Security.EDIT);
            int iOrderId = ProjectTests.CreatedProject(oBaton, iNode, TestSession.Unique("P18"));
            CProjects oProjects = new CProjects(ref oBaton);
            // Specialisations 67981 and 67982 are inserted by SQL for this test.
            TestSession.Query("INSERT INTO SPECIALISATION_MASTER (SPECIALISATION_ID, SPECIALISATION_NAME) VALUES (67981, 'Civil 67981'), (67982, 'Piping 67982') RETURNING SPECIALISATION_ID");
            DataSet oArea = ProjectTests.ProjectInput(oProjects.GetSchemaManageArea(), iOrderId);
            DataRow oAreaRow = oArea.Tables["ADD_AREA"].NewRow();
            oAreaRow["PROCESS_ID"] = 1;
            oAreaRow["AREA_CODE"] = "SA1";
            oAreaRow["AREA_DESCRIPTION"] = "Area SA1";
            oArea.Tables["ADD_AREA"].Rows.Add(oAreaRow);
            Assert.True(oProjects.ManageArea(oArea) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The project has only area SA1, so the scalar returns SA1's id.
            int iArea = System.Convert.ToInt32(TestSession.Scalar("SELECT ORD_AREA_ID FROM ORDER_AREA WHERE ORDER_ID = {0}::int", iOrderId.ToString()));
            // ADMIN's user id, used for the specialisation resource.
            int iAdmin = System.Convert.ToInt32(TestSession.Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN'"));

            // Builds an add (OPERATION_ID 0) of the given specialisation to this project, with no
            // areas and no resources.
            Wrench_DataContract.Projects.Specialisation Added(int iSpecialisation) => new Wrench_DataContract.Projects.Specialisation
            {
                PROCESS_ID = 1,
                specialisationDetails = new Wrench_DataContract.Projects.SpecialisationDetails { OPERATION_ID = 0, ORDER_ID = iOrderId, SPECIALISATION_ID = iSpecialisation }
            };
            Wrench_DataContract.Projects.Specialisation oFirst = Added(67981);
            // The first specialisation also takes area SA1 and ADMIN as a resource that may view
            // the BOQ.
            oFirst.specialisationAreas = new List<Wrench_DataContract.Projects.SpecialisationArea> { new Wrench_DataContract.Projects.SpecialisationArea { OPERATION_ID = 0, ORD_AREA_ID = iArea } };
            oFirst.specialisationResources = new List<Wrench_DataContract.Projects.SpecialisationResource> { new Wrench_DataContract.Projects.SpecialisationResource { OPERATION_ID = 0, USER_ID = iAdmin, CAN_VIEW_BOQ = 1 } };
            Assert.True(oProjects.ManageOrderSpecialisation(oFirst) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oProjects.ManageOrderSpecialisation(Added(67982)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Lists each specialisation of the project with the number of BOQ_HDR rows on it,
            // ordered by id. For example, "67981 1|67982 1" means each has one header.
            string Stored() => string.Join("|", TestSession.Query("SELECT S.SPECIALISATION_ID, (SELECT count(*) FROM BOQ_HDR H WHERE H.ORDER_SPECIALISATION_ID = S.ORDER_SPECIALISATION_ID) AS BOQS FROM ORDER_SPECIALISATION S WHERE S.ORDER_ID = {0}::int ORDER BY 1", iOrderId.ToString()).Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1]));
            Assert.Equal("67981 1|67982 1", Stored());
            // ManageOrderSpecialisation writes the new ORDER_SPECIALISATION_ID into the passed
            // object; .Value throws if it was left null.
            int iFirst = oFirst.specialisationDetails.ORDER_SPECIALISATION_ID.Value;
            Assert.Equal(iArea.ToString(), TestSession.Scalar("SELECT ORD_AREA_ID FROM ORDER_SPECIALISATION_AREA WHERE ORDER_SPECIALISATION_ID = {0}::int", iFirst.ToString()).ToString());
            oBaton.Messages.Clear();
            // 67981 is already on the project, so a second add is refused.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageOrderSpecialisation(Added(67981)));
            Assert.Contains("The specialisation is already on the project.", oBaton.Messages.Select(m => m.ToString()));

            // A change (OPERATION_ID 1) that sets CAN_EDIT_BOQ for ADMIN. The check expects "1 1",
            // so the view right given earlier is kept alongside the new edit right.
            Wrench_DataContract.Projects.Specialisation oChange = new Wrench_DataContract.Projects.Specialisation
            {
                PROCESS_ID = 1,
                specialisationDetails = new Wrench_DataContract.Projects.SpecialisationDetails { OPERATION_ID = 1, ORDER_SPECIALISATION_ID = iFirst },
                specialisationResources = new List<Wrench_DataContract.Projects.SpecialisationResource> { new Wrench_DataContract.Projects.SpecialisationResource { OPERATION_ID = 1, USER_ID = iAdmin, CAN_EDIT_BOQ = 1 } }
            };
            Assert.True(oProjects.ManageOrderSpecialisation(oChange) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("1 1", string.Join(" ", TestSession.Query("SELECT CAN_VIEW_BOQ, CAN_EDIT_BOQ FROM ORDER_SPECIALISATION_RESOURCES WHERE ORDER_SPECIALISATION_ID = {0}::int", iFirst.ToString()).Rows[0].ItemArray));

            // The same object is reused as a removal (OPERATION_ID 2) with no resources.
            // Afterwards 67982 stays, and the area and resource rows of the first add up to 0.
            oChange.specialisationDetails.OPERATION_ID = 2;
            oChange.specialisationResources = null;
            Assert.True(oProjects.ManageOrderSpecialisation(oChange) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("67982 1", Stored());
            Assert.Equal("0", TestSession.Scalar("SELECT (SELECT count(*) FROM ORDER_SPECIALISATION_AREA WHERE ORDER_SPECIALISATION_ID = {0}::int) + (SELECT count(*) FROM ORDER_SPECIALISATION_RESOURCES WHERE ORDER_SPECIALISATION_ID = {0}::int)", iFirst.ToString()).ToString());
        }
    }
}
