/*
 * Exercises the project engine (CProjects) against the test database, checking return codes, baton
 * messages and the rows left behind. Helpers sign a login in and build a project genealogy node
 * with a revision series, a customer and ADMIN's project rights. They fill one-row INPUT_MAIN
 * tables on the shapes the GetSchema* methods return and create projects through CreateProject.
 * The facts then take those projects through update, release, WBS-backed completion, reopening,
 * typing, area copying, archiving and removal. Each engine object is built on one CBaton passed by
 * ref, so messages pile up on it across calls until a fact clears them.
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
    /// <summary>Projects: created from the DataSet of GetSchemaCreateProject and read back.</summary>
    public class ProjectTests
    {
        /// <summary>
        /// Runs ManageLogin on a fresh baton for the session TestSession.Open makes for this id,
        /// and fails the test unless it answers Success. Engines built on the returned baton act as
        /// that login. bIdle is only the ref slot ManageLogin asks for; it is not read afterwards.
        /// </summary>
        internal static CBaton SignedIn(int iLoginId)
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return oBaton;
        }

        /// <summary>
        /// Fills the single INPUT_MAIN row CreateProject reads: process 1, the given number, a
        /// description made from it (number X gives "Project X"), an end date after the start date,
        /// and genealogy node 1. CreatedProject overwrites GENO_KEY and adds further columns to
        /// this row afterwards.
        /// </summary>
        internal static DataSet NewProjectInput(CProjects oProjects, string sOrderNo)
        {
            DataSet oInput = oProjects.GetSchemaCreateProject();
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["ORDER_NO"] = sOrderNo;
            oRow["ORDER_DESCRIPTION"] = "Project " + sOrderNo;
            oRow["START_DATE"] = new DateTime(2026, 1, 5);
            oRow["END_DATE"] = new DateTime(2027, 12, 17);
            oRow["GENO_KEY"] = 1;
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
            // AcceptChanges commits the added row, so its RowState is Unchanged rather than Added
            // when the DataSet is handed on.
            oInput.AcceptChanges();
            return oInput;
        }

        /// <summary>
        /// Counts ORDER_MASTER rows holding this ORDER_NO, through a fresh, unsigned baton, with
        /// the number passed as the query's {0} parameter. The facts expect 0 after a refused
        /// create or a removal, and 1 where a duplicate number was refused or a project was kept.
        /// </summary>
        internal static int OrdersNumbered(string sOrderNo)
        {
            CBaton oBaton = new CBaton();
            DataSet oFound = new CDBManager(ref oBaton).GetData(new List<SQL> { new SQL { Query = "SELECT ORDER_ID FROM ORDER_MASTER WHERE ORDER_NO = {0}", Parameter = new List<string> { sOrderNo } } }, false);
            return oFound.Tables[0].Rows.Count;
        }

        /// <summary>
        /// A project genealogy node of this id (with its project settings) on which ADMIN is given the project rights
        /// (add, edit, remove, view, approve) at the genealogy level, as the administrator grants them.
        /// </summary>
        internal static int ProjectNode(int iNode, CBaton oAdmin)
        {
            // Inserts the genealogy node directly, under the PROJECT object, with both its level
            // code and its genealogy string set to "P" plus the id (node 19000 gives P19000).
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES ({0}::int, {1}::int, 1, {2}, 'Projects', {2}) RETURNING GENO_KEY", iNode.ToString(), ((int)CEnumerator.Objects.PROJECT).ToString(), "P" + iNode);
            // Adds the node's project settings row, which the summary counts as part of the node.
            // It is inserted before SaveGenealogySettings writes a setting against the same key.
            TestSession.Query("INSERT INTO DP_LEVEL_PROJECT (GENO_KEY) VALUES ({0}::int) RETURNING GENO_KEY", iNode.ToString());
            // The revision series (master 53) and the customer (master 172) through the master engine, the series given to the level
            // as its project setting 4901 through SaveGenealogySettings.
            int iSeries = AddedMaster(oAdmin, 53, ("REV_SERIES_NAME", "R" + iNode), ("USE_MINOR", "0"));
            // The customer code is "C" plus the node id, the same value CreatedProject writes into
            // CUSTOMER, so a project made there names a customer that exists. This record's key is
            // not kept.
            AddedMaster(oAdmin, 172, ("CUSTOMER_CODE", "C" + iNode), ("CUSTOMER_NAME", "Customer " + iNode));
            // Setting 4901 carries the series key with operation 2. On anything but Success the
            // test fails and shows the baton's messages joined by " | ".
            Assert.True(new CGenealogy(ref oAdmin).SaveGenealogySettings(new Wrench_DataContract.Genealogy.GenealogySettings { GENO_KEY = iNode, basicSettings = new List<Config> { new Config { CONFIG_ID = 4901, OPERATION_ID = 2, VALUE = iSeries } } }) == ReturnCode.Success, string.Join(" | ", oAdmin.Messages));
            // Grants ADMIN the five project rights on this node. CreateProject checks AddProject
            // on its input's GENO_KEY, and ProjectCreationIsRefusedByTheProjectRightCheck shows
            // the refusal when the right is missing.
            TestSession.GrantOnNode(oAdmin, iNode, "ADMIN", (int)CEnumerator.Project.Security.AddProject, (int)CEnumerator.Project.Security.EDIT, (int)CEnumerator.Project.Security.Delete, (int)CEnumerator.Project.Security.View, (int)CEnumerator.Project.Security.Approve);
            // Returns the id it was given, so a call can sit inside CreatedProject's node
            // argument.
            return iNode;
        }

        /// <summary>A record added to master iMasterId through the master engine (CMaster.ManageSingleProcess, as ManageMaster runs it); its key.</summary>
        internal static int AddedMaster(CBaton oBaton, int iMasterId, params (string, string)[] aoFields)
        {
            // Builds an untyped INPUT_MAIN: a PROCESS_ID column, then one column for each field
            // name in the order given. Its single row holds "1" followed by the field values in
            // that same order, so ("REV_SERIES_NAME", "R5"), ("USE_MINOR", "0") gives the row "1",
            // "R5", "0". The columns have no type set, so DataTable makes them strings and values
            // travel as text.
            DataSet oInput = new DataSet();
            DataTable oMain = oInput.Tables.Add("INPUT_MAIN");
            oMain.Columns.Add("PROCESS_ID");
            // Giving the same field name twice would make Columns.Add throw, because a DataTable
            // refuses duplicate column names.
            aoFields.ToList().ForEach(f => oMain.Columns.Add(f.Item1));
            oMain.Rows.Add(new object[] { "1" }.Concat(aoFields.Select(f => f.Item2)).ToArray());
            // The master id and process 1 go to ManageSingleProcess, which takes the DataSet by
            // ref. Only the first ProcessDetails and ObjectInfo entries of its response are read.
            Wrench_DataContract.Master.MasterDataResponse oAdded = new CMaster(ref oBaton).ManageSingleProcess(ref oInput, iMasterId, 1);
            // Any status other than OwnerSuccess fails the test and shows that process's errors.
            Assert.True(oAdded.ProcessDetails[0].ProcessStatus == (int)CEnumerator.ProcessStatus.OwnerSuccess, string.Join(" | ", oAdded.ProcessDetails[0].Errors));
            // The new record's key, such as the revision series id that ProjectNode stores as
            // setting 4901.
            return oAdded.ObjectInfo[0].ObjectId;
        }

        /// <summary>A project type (ORDER_TYPE_MSTR) made through CMaster.ProjectTypesMaintenance; its id.</summary>
        internal static int ProjectType(CBaton oBaton, string sName)
        {
            // ProjectTypesMaintenance answers the new type id. A value of zero or less fails the
            // assert below, which shows the baton's messages.
            int iType = new CMaster(ref oBaton).ProjectTypesMaintenance(new Wrench_DataContract.Master.ActivityProjectTypes { ORDER_TYPE_NAME = sName, IS_ACTIVE = 1 });
            Assert.True(iType > 0, string.Join(" | ", oBaton.Messages));
            return iType;
        }

        /// <summary>A project created on the node through CreateProject; its new ORDER_ID.</summary>
        internal static int CreatedProject(CBaton oBaton, int iNode, string sOrderNo, Action<DataRow> oSettings = null)
        {
            // Builds its own CProjects on the caller's baton, so messages from the create land on
            // that baton.
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet oInput = NewProjectInput(oProjects, sOrderNo);
            // Points the row at the node, names ADMIN as project manager, uses the customer "C"
            // plus node id that ProjectNode registered, and sets no enquiry.
            oInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] = iNode;
            oInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"] = "ADMIN";
            oInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"] = "C" + iNode;
            oInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ENQUIRY"] = 0;
            // oSettings runs last, so a caller's values win over the defaults above. The facts use
            // it for the timesheet locking columns and MAN_HOUR_RATE. A null callback skips this
            // step.
            oSettings?.Invoke(oInput.Tables["INPUT_MAIN"].Rows[0]);
            // A Warning: the project is stored, but no summary task is added where CONFIG_WBS names no genealogy node for it.
            ReturnCode eCreated = oProjects.CreateProject(oInput);
            Assert.True(eCreated == ReturnCode.Success || eCreated == ReturnCode.Warning, string.Join(" | ", oBaton.Messages));
            // Clears the baton so that a Warning from the create does not turn up in later asserts
            // that search the messages.
            oBaton.Messages.Clear();
            // The new ORDER_ID is read from the input row after CreateProject returns, so the
            // create writes it back into the DataSet it was given.
            return Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"]);
        }

        /// <summary>An INPUT_MAIN of one row (PROCESS_ID 1, the project) on a GetSchema* shape.</summary>
        internal static DataSet ProjectInput(DataSet oSchema, int iOrderId)
        {
            // Adds one INPUT_MAIN row to the given shape and returns the same DataSet, so calls
            // chain as ProjectInput(oProjects.GetSchemaX(), id).
            DataRow oRow = oSchema.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            // The key goes to ORDER_ID when the shape has that column, and to PROJECT_ID
            // otherwise.
            oRow[oSchema.Tables["INPUT_MAIN"].Columns.Contains("ORDER_ID") ? "ORDER_ID" : "PROJECT_ID"] = iOrderId;
            oSchema.Tables["INPUT_MAIN"].Rows.Add(oRow);
            return oSchema;
        }

        /// <summary>ProjectInput with one row (process 1, id) in table sTable for each id given.</summary>
        internal static DataSet ProjectInput(DataSet oSchema, int iOrderId, string sTable, params int[] aiIds)
        {
            // The INPUT_MAIN row goes in first; with no ids given, only that row is added.
            ProjectInput(oSchema, iOrderId);
            foreach (int iId in aiIds)
            {
                // Each extra row is added by position as (1, id), so the first two columns of
                // sTable must take the process id and the key.
                oSchema.Tables[sTable].Rows.Add(1, iId);
            }
            return oSchema;
        }

        /// <summary>ManageResource's input adding each login to project iOrderId's staff (process 1, no WBS edit).</summary>
        internal static DataSet ResourcesInput(CProjects oProjects, int iOrderId, IEnumerable<string> asLogins)
        {
            // Each login gets one ADD_ORDER_RESOURCES row, with process 1 tying it to the
            // INPUT_MAIN row and EDIT_WBS 0. An empty list leaves the table with no rows, and a
            // login given twice is added twice.
            DataSet oResources = ProjectInput(oProjects.GetSchemaManageResource(), iOrderId);
            foreach (string sUser in asLogins)
            {
                DataRow oRow = oResources.Tables["ADD_ORDER_RESOURCES"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["LOGIN_NAME"] = sUser;
                oRow["EDIT_WBS"] = 0;
                oResources.Tables["ADD_ORDER_RESOURCES"].Rows.Add(oRow);
            }
            return oResources;
        }

        /// <summary>
        /// Two projects created from GetSchemaCreateProject are read back by GetProjectDetails; one is revised, released,
        /// completed (once its WBS is completed), reopened (not without its remarks), the other given two project types (not one twice) and the first one's area (CopyPasteProject, and to two new projects CopyPasteProjectBulk; a new project copied without a property list has none of it; an unknown source is refused), archived and removed; an unknown project is refused.
        /// </summary>
        [Fact]
        public void ProjectsAreCreatedReadBackRevisedReleasedCompletedReopenedRemovedAndArchived()
        {
            // Login 19000 and node 19000 share the id. Both projects sit on that node, where
            // ProjectNode has given ADMIN the project rights the calls below need.
            CBaton oBaton = SignedIn(19000);
            int iNode = ProjectNode(19000, oBaton);
            // The two projects need different numbers, since CreateProject refuses a number
            // already in use, as ProjectWithANumberInUseIsRefused shows.
            string sFirst = TestSession.Unique("P17"), sSecond = TestSession.Unique("P17");
            int iFirst = CreatedProject(oBaton, iNode, sFirst), iSecond = CreatedProject(oBaton, iNode, sSecond);
            CProjects oProjects = new CProjects(ref oBaton);
            // Each project is read back by id, and its ORDER_DETAILS row must carry the number it
            // was created with.
            foreach ((int iId, string sNo) in new[] { (iFirst, sFirst), (iSecond, sSecond) })
            {
                DataSet oDetails = null;
                Assert.True(oProjects.GetProjectDetails(iId, "ADMIN", ref oDetails) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
                Assert.Equal(sNo, oDetails.Tables["ORDER_DETAILS"].Rows[0]["ORDER_NO"].ToString());
            }

            // This update sets only ORDER_DESCRIPTION besides the key. The same DataSet is reused
            // below with more columns filled in, so those later calls carry the revised
            // description as well.
            DataSet oUpdate = ProjectInput(oProjects.GetSchemaUpdateProject(), iFirst);
            oUpdate.Tables["INPUT_MAIN"].Rows[0]["ORDER_DESCRIPTION"] = "Revised " + sFirst;
            Assert.True(oProjects.UpdateProject(oUpdate) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("Revised " + sFirst, TestSession.Scalar("SELECT ORDER_DESCRIPTION FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iFirst.ToString()));
            // Resource loading's task bookings need a project that books time at task level: UpdateProject sets TIME_BOOKING_LEVEL 1 on one with no
            // time booked (Projects #219) and 0 again (#218), each read back by GetProjectDetails.
            foreach (int iLevel in new[] { 1, 0 })
            {
                DataSet oLevel = ProjectInput(oProjects.GetSchemaUpdateProject(), iSecond), oLevelRead = null;
                oLevel.Tables["INPUT_MAIN"].Rows[0]["TIME_BOOKING_LEVEL"] = iLevel;
                Assert.True(oProjects.UpdateProject(oLevel) == ReturnCode.Success && oProjects.GetProjectDetails(iSecond, "ADMIN", ref oLevelRead) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
                // The level is compared as text, so 1 and then 0 must each come back through
                // ORDER_DETAILS unchanged.
                Assert.Equal(iLevel.ToString(), oLevelRead.Tables["ORDER_DETAILS"].Rows[0]["TIME_BOOKING_LEVEL"].ToString());
            }
            // Three bad references go into one request: an unknown calendar id, an unknown
            // personal folder id and a transmittal type code the project lacks. One failing call
            // must produce all three messages.
            oUpdate.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"] = 990000;
            oUpdate.Tables["INPUT_MAIN"].Rows[0]["PF_FOLDER_ID"] = 990000;
            oUpdate.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_INCOMING_TRANS_TYPE_CODE"] = "NOTYPE";
            Assert.NotEqual(ReturnCode.Success, oProjects.UpdateProject(oUpdate));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m == "The calendar given does not exist.");
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m == "The personal folder given does not exist.");
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m == "The Xchange incoming transmittal type given is not a transmittal type of the project.");
            // Type XIN of category 2 is now on the project, so the code passes the "not a
            // transmittal type of the project" check and meets the category check instead. The
            // baton is not cleared between these calls, so earlier messages stay; only the new
            // message shows what this call refused.
            TestSession.Query("INSERT INTO ORDER_TRANSMITTAL_TYPES (ORDER_ID, TRANS_TYPE_CODE, TRANS_CATEGORY) VALUES ({0}::int, 'XIN', 2) RETURNING ORDER_ID", iFirst.ToString());
            oUpdate.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_INCOMING_TRANS_TYPE_CODE"] = "XIN";
            Assert.NotEqual(ReturnCode.Success, oProjects.UpdateProject(oUpdate));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m == "The project's Xchange incoming transmittal type is not of a category that Xchange receives.");
            // The Disciplines variant of the update shape carries ADD_USER_DISCIPLINE. Its row
            // (process 1, a made-up login, discipline CIV) names a user that does not exist.
            DataSet oDiscipline = ProjectInput(oProjects.GetSchemaUpdateProject((int)CEnumerator.CopyProjectUpdateType.Disciplines), iFirst);
            oDiscipline.Tables["ADD_USER_DISCIPLINE"].Rows.Add(1, TestSession.Unique("Nobody"), "CIV");
            Assert.NotEqual(ReturnCode.Success, oProjects.UpdateProject(oDiscipline));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m == "A user given does not exist.");
            // The MeetingBoards variant takes board code B1 with two further values. The refusal
            // is matched only by its opening words, "The code is not valid".
            DataSet oBoard = ProjectInput(oProjects.GetSchemaUpdateProject((int)CEnumerator.CopyProjectUpdateType.MeetingBoards), iFirst);
            oBoard.Tables["UPDATE_MOM_BOARD"].Rows.Add(1, "B1", 5, 1);
            Assert.NotEqual(ReturnCode.Success, oProjects.UpdateProject(oBoard));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("The code is not valid"));
            DataSet oLockException = ProjectInput(oProjects.GetSchemaUpdateProject((int)CEnumerator.CopyProjectUpdateType.TimesheetLockExceptions), iFirst);
            // Values by position: process 1, user 1, then DATE_FROM, the end date and a third
            // date. Here DATE_FROM falls a week after the end date, so the end-before-start
            // message is expected.
            oLockException.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows.Add(1, 1, new DateTime(2026, 3, 9), new DateTime(2026, 3, 2), new DateTime(2030, 1, 1));
            Assert.NotEqual(ReturnCode.Success, oProjects.UpdateProject(oLockException));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m == "The end date of a lock exception is before its start date.");
            // With DATE_FROM null, the row fails the required-value check. That check names the
            // column, the table and the row number (row 1).
            oLockException.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows[0]["DATE_FROM"] = DBNull.Value;
            Assert.NotEqual(ReturnCode.Success, oProjects.UpdateProject(oLockException));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m == "Column DATE_FROM of input table ADD_TIMELOG_LOCK_EXCEPTIONS has no value in row 1.");
            // Neither refused call stored a lock exception for the project.
            Assert.Equal("0", TestSession.Scalar("SELECT COUNT(*) FROM ORDER_TIMELOG_LOCK_EXCEPTIONS WHERE ORDER_ID = {0}::int", iFirst.ToString()).ToString());
            // A user may have several lock exceptions: two for one user in one request are both stored.
            oLockException.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows[0]["DATE_FROM"] = new DateTime(2026, 3, 1);
            // The first row now starts before it ends, and a second row for user 1 is added with
            // its own range. A count of 2 shows that the second row did not replace the first.
            oLockException.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows.Add(1, 1, new DateTime(2026, 4, 1), new DateTime(2026, 4, 2), new DateTime(2030, 1, 1));
            Assert.True(oProjects.UpdateProject(oLockException) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("2", TestSession.Scalar("SELECT COUNT(*) FROM ORDER_TIMELOG_LOCK_EXCEPTIONS WHERE ORDER_ID = {0}::int AND USER_ID = 1", iFirst.ToString()).ToString());

            // The first project is released here, and the completion steps below run on the
            // released project.
            Assert.True(oProjects.ReleaseProject(ProjectInput(oProjects.GetSchemaReleaseProject(), iFirst)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Completion needs the project's WBS marked for completion (STATUS 2), which CWorkBreakdownStructure.CompleteWBS does once
            // CompleteTask has completed its task (made by ManageTask on a task node) and the WBS Delete right (which its check asks) is granted.
            int iWBSId = Convert.ToInt32(TestSession.Scalar("SELECT WBS_ID FROM WBS_HEADER WHERE ORDER_ID = {0}::int", iFirst.ToString()));
            // Task node 19010 under the TASK object, together with its task-level settings row,
            // gives ManageTask a node to create the task on.
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (19010, {0}::int, 1, 'T19010', 'Tasks', 'T19010') RETURNING GENO_KEY", ((int)CEnumerator.Objects.TASK).ToString());
            TestSession.Query("INSERT INTO DP_LEVEL_TASK (GENO_KEY) VALUES (19010) RETURNING GENO_KEY");
            // The first ids are passed to the PlanningTests grants as they require. They give
            // Create and Edit on tasks at node 19010, and Edit and Delete on the WBS.
            PlanningTests.GrantTaskRights(51003, 19010, "ADMIN", CEnumerator.Task.Security.Create, CEnumerator.Task.Security.Edit);
            PlanningTests.GrantWBSRights(51002, "ADMIN", CEnumerator.Masters.Security.Edit, CEnumerator.Masters.Security.Delete);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Assert.True(PlanningTests.CreateTask(oWBS, iWBSId, "Survey", 19010, out int iTaskId) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // CompleteWBS is refused while its task is still open, which is why the task is
            // completed first.
            Assert.NotEqual(ReturnCode.Success, oWBS.CompleteWBS(iWBSId));
            Assert.True(oWBS.CompleteTask(PlanningTests.CompleteTaskInput(oWBS, iTaskId)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oWBS.CompleteWBS(iWBSId) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // CompleteProject now succeeds, and ORDER_STATUS reads 1. The reopen below sets it
            // back to 0.
            Assert.True(oProjects.CompleteProject(ProjectInput(oProjects.GetSchemaCompleteProject(), iFirst)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("1", TestSession.Scalar("SELECT ORDER_STATUS FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iFirst.ToString()).ToString());
            // A completed (closed) project's areas are not released.
            Assert.NotEqual(ReturnCode.Success, oProjects.ReleaseArea(iFirst));
            Assert.Contains("The project is closed: its areas cannot be released or revoked.", oBaton.Messages.Select(m => m.ToString()));
            // A reopen without REOPEN_REMARKS is refused with a message naming that column. The
            // same DataSet is then given remarks and succeeds.
            DataSet oReopen = ProjectInput(oProjects.GetSchemaReopenProject(), iFirst);
            Assert.NotEqual(ReturnCode.Success, oProjects.ReopenProject(oReopen));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("REOPEN_REMARKS"));
            oReopen.Tables["INPUT_MAIN"].Rows[0]["REOPEN_REMARKS"] = "More work";
            Assert.True(oProjects.ReopenProject(oReopen) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("0", TestSession.Scalar("SELECT ORDER_STATUS FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iFirst.ToString()).ToString());
            // A project with no documents has no workflow to refresh: RefreshWorkflow answers NOTFOUND.
            DataSet oRefresh = ProjectInput(oProjects.GetSchemaRefreshWorkflow(), iFirst);
            Assert.Equal(ReturnCode.NOTFOUND, oProjects.RefreshWorkflow(ref oRefresh));
            // Two project types are made first. AddType puts one ADD_ORDER_TYPE row (process 1, an
            // item name, the type id, the text "Site") into a fresh ManageProjectTypes input for
            // the second project.
            int[] aiTypes = new[] { "Type 19001", "Type 19002" }.Select(s => ProjectType(oBaton, s)).ToArray();
            ReturnCode AddType(int iType)
            {
                DataSet oTypes = ProjectInput(oProjects.GetSchemaManageProjectTypes(), iSecond);
                oTypes.Tables["ADD_ORDER_TYPE"].Rows.Add(1, "Item " + iType, iType, "Site");
                return oProjects.ManageProjectTypes(oTypes);
            }
            Assert.True(AddType(aiTypes[0]) == ReturnCode.Success && AddType(aiTypes[1]) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Adding the first type again to the same project is refused as "given twice". The
            // list read back then shows each type once, in the order they were added.
            Assert.NotEqual(ReturnCode.Success, AddType(aiTypes[0]));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("given twice"));
            DataSet oTypeDetails = null;
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iSecond, "ADMIN", ref oTypeDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.TypeDetails }));
            Assert.Equal("Type 19001|Type 19002", string.Join("|", oTypeDetails.Tables["TYPE_DETAILS"].Rows.Cast<DataRow>().Select(r => r["ORDER_TYPE_NAME"].ToString())));
            // Area C1 is added to the first project, so the copies below have an area to carry.
            DataSet oArea = ProjectInput(oProjects.GetSchemaManageArea(), iFirst);
            DataRow oAreaRow = oArea.Tables["ADD_AREA"].NewRow();
            oAreaRow["PROCESS_ID"] = 1;
            oAreaRow["AREA_CODE"] = "C1";
            oAreaRow["AREA_DESCRIPTION"] = "Copied area";
            oArea.Tables["ADD_AREA"].Rows.Add(oAreaRow);
            Assert.True(oProjects.ManageArea(oArea) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // CopyInput aims at the second project through DESTINATION_ORDER_ID. The source id is
            // CopyPasteProject's first argument.
            DataSet CopyInput()
            {
                DataSet oCopy = oProjects.GetSchemaCopyPasteProject();
                DataRow oRow = oCopy.Tables["INPUT_MAIN"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["DESTINATION_ORDER_ID"] = iSecond;
                oCopy.Tables["INPUT_MAIN"].Rows.Add(oRow);
                return oCopy;
            }
            // Only the Areas property is copied and read back, so the second project's
            // AREA_DETAILS must list exactly C1 with its description.
            List<CEnumerator.Project.ProjectProperties> oAreasOnly = new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.Areas };
            Assert.True(oProjects.CopyPasteProject(iFirst, CopyInput(), oAreasOnly) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataSet oCopied = null;
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iSecond, "ADMIN", ref oCopied, oAreasOnly));
            Assert.Equal("C1 Copied area", string.Join("|", oCopied.Tables["AREA_DETAILS"].Rows.Cast<DataRow>().Select(r => r["AREA_CODE"] + " " + r["AREA_DESCRIPTION"])));
            DataSet oBulk = oProjects.GetSchemaCopyPasteProjectBulk();
            string[] asCopies = { TestSession.Unique("P17"), TestSession.Unique("P17") };
            for (int i = 0; i < asCopies.Length; i++)
            {
                // Bulk copy: each new project gets an INPUT_MAIN row (process i+1, source id, new
                // number, description, start, end). A PROJECT_PROPERTIES row with the same process
                // id picks Areas, so processes 1 and 2 pair each copy with its property row.
                oBulk.Tables["INPUT_MAIN"].Rows.Add(i + 1, iFirst, asCopies[i], "Copy " + asCopies[i], new DateTime(2026, 1, 5), new DateTime(2027, 12, 17));
                oBulk.Tables["PROJECT_PROPERTIES"].Rows.Add(i + 1, (int)CEnumerator.Project.ProjectProperties.Areas);
            }
            Assert.True(oProjects.CopyPasteProjectBulk(oBulk) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            foreach (string sCopy in asCopies)
            {
                // Each copy is looked up by its number and must hold area C1.
                Assert.Equal("C1", TestSession.Scalar("SELECT A.AREA_CODE FROM ORDER_AREA A JOIN ORDER_MASTER O ON O.ORDER_ID = A.ORDER_ID WHERE O.ORDER_NO = {0}", sCopy).ToString());
            }
            DataSet oUnknownProperty = oProjects.GetSchemaCopyPasteProjectBulk();
            oUnknownProperty.Tables["INPUT_MAIN"].Rows.Add(1, iFirst, TestSession.Unique("P17"), "Copy", new DateTime(2026, 1, 5), new DateTime(2027, 12, 17));
            // Property 9999 is not one the engine knows, so the request is refused with the "not
            // known" message.
            oUnknownProperty.Tables["PROJECT_PROPERTIES"].Rows.Add(1, 9999);
            Assert.NotEqual(ReturnCode.Success, oProjects.CopyPasteProjectBulk(oUnknownProperty));
            Assert.Contains("A project property given to copy is not known.", oBaton.Messages.Select(m => m.ToString()));
            // Without a property list (the default) a new project is made from the source's general settings only.
            DataSet oPlain = oProjects.GetSchemaCopyPasteProject();
            string sPlain = TestSession.Unique("P17");
            // This row names no destination, only process 1, a new number, a description and
            // dates, so a new project is made. The query joins the description to the project's
            // area count, so "Copy X 0" proves the project exists and received no area.
            oPlain.Tables["INPUT_MAIN"].Rows.Add(1, sPlain, "Copy " + sPlain, new DateTime(2026, 1, 5), new DateTime(2027, 12, 17));
            Assert.True(oProjects.CopyPasteProject(iFirst, oPlain) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("Copy " + sPlain + " 0", TestSession.Scalar("SELECT O.ORDER_DESCRIPTION || ' ' || count(A.AREA_CODE) FROM ORDER_MASTER O LEFT JOIN ORDER_AREA A ON A.ORDER_ID = O.ORDER_ID WHERE O.ORDER_NO = {0} GROUP BY O.ORDER_DESCRIPTION", sPlain).ToString());
            // Source 999999 has no project, and the copy answers Failure rather than a Warning.
            Assert.Equal(ReturnCode.Failure, oProjects.CopyPasteProject(999999, CopyInput(), oAreasOnly));
            Assert.Contains("The project to copy from, or the project to copy to, does not exist.", oBaton.Messages.Select(m => m.ToString()));
            Assert.True(oProjects.ArchiveProject(iSecond) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Archiving sets LAST_ARCHIVED_ON, which is checked here only for being non-null.
            Assert.NotNull(TestSession.Scalar("SELECT LAST_ARCHIVED_ON FROM ORDER_MASTER WHERE ORDER_ID = {0}::int", iSecond.ToString()));

            // The second project is removed; the first stays.
            Assert.True(oProjects.RemoveProject(ProjectInput(oProjects.GetSchemaRemoveProject(), iSecond)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(0, OrdersNumbered(sSecond));
            Assert.Equal(1, OrdersNumbered(sFirst));
            DataSet oRemoved = null;
            // Reading the removed id fails with "The project does not exist.", and an id of -1
            // also answers Failure.
            Assert.Equal(ReturnCode.Failure, oProjects.GetProjectDetails(iSecond, "ADMIN", ref oRemoved));
            Assert.Contains("The project does not exist.", oBaton.Messages.Select(m => m.ToString()));

            DataSet oNone = null;
            Assert.Equal(ReturnCode.Failure, oProjects.GetProjectDetails(-1, "ADMIN", ref oNone));
        }

        /// <summary>
        /// RemoveProject of a project made by CreateProject whose WBS holds a task made by ManageTask, given its team and started
        /// by StartWorkFlow, takes each task through ValidateRemoveTask (the task and the tasks under it, the WBS's remove-task right, each
        /// task's edit right, the WBS's lock): a WBS locked by LockUnlockWBS is refused with its message, and everything is rolled back: the
        /// project, its WBS and the task stay. Unlocked, the flush of the task's run (WFOperations, inside RemoveProject's transaction) is
        /// refused without the task's FlushWorkflow right: its own rollback undoes only its part, and RemoveProject's rolls back the rest (the
        /// WBS header RemoveWBS deletes after the failed task removal): the project, its WBS, the task and its run stay. With the right the
        /// project is removed with them and with the task's run and its routing rows.
        /// </summary>
        [Fact]
        public void ProjectWhoseWBSIsLockedIsNotRemovedWithItsTasks()
        {
            // SignedInAs gives the login's name. WBSForTasks makes a project with a WBS for that
            // user and grants project Delete, the right RemoveProject checks on the project
            // itself.
            CBaton oBaton = PlanningTests.SignedInAs(66850, out string sUser);
            int iWBSId = PlanningTests.WBSForTasks(oBaton, sUser, 66851, 66850, "P17R", CEnumerator.Project.Security.Delete);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            // A released team's id goes into the task's WF_TEAM_ID, and StartWorkFlow then starts
            // the task.
            int iTeamId = ChangeRequestTests.ReleasedTeam(66854);
            // The user gets View, DELETE and START_WORKFLOW on task node 66860, but not
            // FLUSH_WORKFLOW. The second removal attempt runs into that missing right.
            PlanningTests.GrantTaskRights(66855, 66860, sUser, CEnumerator.Task.Security.View, CEnumerator.Task.Security.DELETE, CEnumerator.Task.Security.START_WORKFLOW);
            Assert.True(PlanningTests.CreateTask(oWBS, iWBSId, "Survey", 66860, out int iTaskId, (oRow, oInput) => oRow["WF_TEAM_ID"] = iTeamId) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oWBS.StartWorkFlow(PlanningTests.StartInput(oWBS, iTaskId, sUser)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The run id is kept so the fact can check that the run survives both refused removals
            // and is gone after the last one.
            string sRunId = PlanningTests.RunOf(iTaskId);
            // The WBS is locked before the first removal, so the task check refuses on the lock
            // and names the planner who holds it.
            Assert.True(oWBS.LockUnlockWBS(new Wrench_DataContract.WorkBreakdownStructure.WBS { PROCESS_ID = 1, wbsHeader = new Wrench_DataContract.WorkBreakdownStructure.WBSHeader { WBS_ID = iWBSId, IS_LOCKED = 1 } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            int iOrderId = Convert.ToInt32(TestSession.Scalar("SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = {0}::int", iWBSId.ToString()));
            CProjects oProjects = new CProjects(ref oBaton);

            Assert.NotEqual(ReturnCode.Success, oProjects.RemoveProject(ProjectInput(oProjects.GetSchemaRemoveProject(), iOrderId)));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m == "The work breakdown structure is locked by Planner 66850.");
            DataSet oDetails = null;
            // After the refusal, the project still reads back, one WBS remains and WBS_DETAILS
            // still holds the task.
            Assert.True(oProjects.GetProjectDetails(iOrderId, sUser, ref oDetails) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(1, PlanningTests.WBSCount(iOrderId));
            Assert.Equal(iTaskId.ToString(), TestSession.Scalar("SELECT TASK_ID FROM WBS_DETAILS WHERE WBS_ID = {0}::int", iWBSId.ToString()).ToString());
            Assert.True(oWBS.LockUnlockWBS(new Wrench_DataContract.WorkBreakdownStructure.WBS { PROCESS_ID = 1, wbsHeader = new Wrench_DataContract.WorkBreakdownStructure.WBSHeader { WBS_ID = iWBSId, IS_LOCKED = 0 } }) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Messages are cleared after unlocking, so the next assert can compare the whole
            // message text exactly.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oProjects.RemoveProject(ProjectInput(oProjects.GetSchemaRemoveProject(), iOrderId)));
            // The message names T66860, the code of the task node where the flush right is
            // secured.
            Assert.Equal("You have not been given the right to flush workflow on the object, which is secured at the security genealogy T66860. Ask the administrator for the right.", string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // One joined row shows that the project, the WBS header, the task and its TSK run all
            // survived. If any of them were gone, the join would find no row and the assert would
            // fail.
            Assert.Equal(iOrderId + " " + iWBSId + " " + iTaskId + " " + sRunId, TestSession.Scalar("SELECT O.ORDER_ID || ' ' || H.WBS_ID || ' ' || D.TASK_ID || ' ' || R.RUN_ID FROM ORDER_MASTER O JOIN WBS_HEADER H ON H.ORDER_ID = O.ORDER_ID "
                + "JOIN WBS_DETAILS D ON D.WBS_ID = H.WBS_ID JOIN WF_RUN R ON R.OBJECT_ID = D.TASK_ID AND R.OBJECT_TYPE = 'TSK' WHERE O.ORDER_ID = {0}::int", iOrderId.ToString()).ToString());
            // With the right, the project is removed with its WBS and its task.
            PlanningTests.GrantTaskRights(66856, 66860, sUser, CEnumerator.Task.Security.FLUSH_WORKFLOW);
            // The third attempt succeeds. Afterwards the project is not found, no WBS is left,
            // WBS_DETAILS has no row for the task, and RunLeft answers empty for the run.
            Assert.True(oProjects.RemoveProject(ProjectInput(oProjects.GetSchemaRemoveProject(), iOrderId)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(ReturnCode.Failure, oProjects.GetProjectDetails(iOrderId, sUser, ref oDetails));
            Assert.Equal(0, PlanningTests.WBSCount(iOrderId));
            Assert.Null(TestSession.Scalar("SELECT TASK_ID FROM WBS_DETAILS WHERE TASK_ID = {0}::int", iTaskId.ToString()));
            Assert.Equal("", PlanningTests.RunLeft(sRunId));
        }

        /// <summary>
        /// Timesheet locking: CreateProject takes a weekly lock (Weekly, a day of the week) and UpdateProject a monthly one (Month, a
        /// date) under their own names of the same types; a weekly lock on no day of the week is refused.
        /// </summary>
        [Fact]
        public void ProjectTimesheetLockIsKeptWeeklyOrMonthlyAndAWeekdayOutsideTheWeekIsRefused()
        {
            CBaton oBaton = SignedIn(69041);
            // The weekly lock is set through the oSettings callback, so it is part of the create
            // input itself.
            int iOrderId = CreatedProject(oBaton, ProjectNode(69041, oBaton), TestSession.Unique("P17"), r =>
            {
                r["ENABLE_TIMESHEET_LOCKING"] = 1;
                r["LOCKING_INTERVAL_TYPE"] = (int)CEnumerator.Project.LockingIntervelType.Weekly;
                r["LOCKING_INTERVAL_VALUE"] = (int)CEnumerator.Project.DaysOfWeek.Friday;
            });
            string sLock = "SELECT LOCKING_INTERVAL_TYPE || ' ' || LOCKING_INTERVAL_VALUE FROM ORDER_MASTER WHERE ORDER_ID = {0}::int";
            // Weekly with Friday is stored as the pair "2 6".
            Assert.Equal("2 6", TestSession.Scalar(sLock, iOrderId.ToString()).ToString());

            CProjects oProjects = new CProjects(ref oBaton);
            DataSet UpdateLock(CEnumerator.Project.LockingIntervelType eType, int iValue)
            {
                DataSet oUpdate = ProjectInput(oProjects.GetSchemaUpdateProject(), iOrderId);
                oUpdate.Tables["INPUT_MAIN"].Rows[0]["ENABLE_TIMESHEET_LOCKING"] = 1;
                oUpdate.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"] = (int)eType;
                oUpdate.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"] = iValue;
                return oUpdate;
            }
            // The update uses the name Week rather than Weekly. Value 9 is refused with the
            // interval-value message, and the baton is then cleared so the next call's messages
            // stand alone.
            Assert.Equal(ReturnCode.Failure, oProjects.UpdateProject(UpdateLock(CEnumerator.Project.LockingIntervelType.Week, 9)));
            Assert.Contains("The locking interval value is not valid for its type.", oBaton.Messages.Select(m => m.ToString()));
            oBaton.Messages.Clear();
            // Month with value 28 is accepted, and the stored pair becomes "1 28".
            Assert.True(oProjects.UpdateProject(UpdateLock(CEnumerator.Project.LockingIntervelType.Month, 28)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("1 28", TestSession.Scalar(sLock, iOrderId.ToString()).ToString());
        }

        /// <summary>
        /// A man-hour rate: CreateProject puts MAN_HOUR_RATE into its insert twice (as given and as the decimal it prices with) and
        /// keeps it once; UpdateProject changes it; GetProjectDetails reads back both rates with their decimals.
        /// </summary>
        [Fact]
        public void ProjectManHourRateIsCreatedAndUpdatedWithItsDecimals()
        {
            CBaton oBaton = SignedIn(19017);
            // The rate goes in through the callback as decimal 45.5 and must come back as the same
            // decimal.
            int iOrderId = CreatedProject(oBaton, ProjectNode(19017, oBaton), TestSession.Unique("P17"), r => r["MAN_HOUR_RATE"] = 45.5m);
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet oDetails = null;
            Assert.True(oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(45.5m, Convert.ToDecimal(oDetails.Tables["ORDER_DETAILS"].Rows[0]["MAN_HOUR_RATE"]));

            DataSet oUpdate = ProjectInput(oProjects.GetSchemaUpdateProject(), iOrderId);
            // Changed to 52.75. The read back fills the same oDetails by ref.
            oUpdate.Tables["INPUT_MAIN"].Rows[0]["MAN_HOUR_RATE"] = 52.75m;
            Assert.True(oProjects.UpdateProject(oUpdate) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(52.75m, Convert.ToDecimal(oDetails.Tables["ORDER_DETAILS"].Rows[0]["MAN_HOUR_RATE"]));
        }

        /// <summary>
        /// An empty ORDER_NO is refused with a message naming the column and INPUT_MAIN.
        /// ORDER_SHORT_DESCRIPTION and CUSTOMER_NAME, which the input never sets, draw no message,
        /// and no row is written under the empty number.
        /// </summary>
        [Fact]
        public void ProjectWithoutOrderNumberIsRefusedAndOnlyKeyColumnsAreDemanded()
        {
            CBaton oBaton = SignedIn(9401);
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet oInput = NewProjectInput(oProjects, "PRJ-9401");
            // The row is built with a valid number and then blanked, so the test isolates the
            // empty number.
            oInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_NO"] = "";

            Assert.Equal(ReturnCode.Failure, oProjects.CreateProject(oInput));
            List<string> oMessages = oBaton.Messages.Select(m => m.ToString()).ToList();
            Assert.Contains(oMessages, m => m.Contains("ORDER_NO") && m.Contains("INPUT_MAIN"));
            Assert.DoesNotContain(oMessages, m => m.Contains("ORDER_SHORT_DESCRIPTION") || m.Contains("CUSTOMER_NAME"));
            Assert.Equal(0, OrdersNumbered(""));
        }

        /// <summary>
        /// An end date before the start date and an unknown customer sit in one input. Both
        /// messages must come from the same call, and no row is written.
        /// </summary>
        [Fact]
        public void ProjectEndingBeforeItStartsOrOfAnUnknownCustomerIsRefused()
        {
            CBaton oBaton = SignedIn(9402);
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet oInput = NewProjectInput(oProjects, "PRJ-9402");
            oInput.Tables["INPUT_MAIN"].Rows[0]["END_DATE"] = new DateTime(2025, 12, 1);
            oInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"] = "NOCUSTOMER";

            Assert.Equal(ReturnCode.Failure, oProjects.CreateProject(oInput));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("end date"));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m == "The customer given does not exist.");
            Assert.Equal(0, OrdersNumbered("PRJ-9402"));
        }
        [Fact]
        public void ProjectWithANumberInUseIsRefused()
        {
            // PutProject writes an order with this number first. The create with the same number
            // is refused, and the count stays at 1.
            PlanningTests.PutProject(94030, "PRJ-9403");
            CBaton oBaton = SignedIn(9403);
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet oInput = NewProjectInput(oProjects, "PRJ-9403");

            Assert.Equal(ReturnCode.Failure, oProjects.CreateProject(oInput));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("with this number already exists"));
            Assert.Equal(1, OrdersNumbered("PRJ-9403"));
        }

        /// <summary>
        /// CreateProject checks AddProject on the genealogy node (GENO_KEY) of its input, a genealogy-level right
        /// (SecurityTests grants it); no one has been given it here, so the project is refused and not written.
        /// </summary>
        [Fact]
        public void ProjectCreationIsRefusedByTheProjectRightCheck()
        {
            CBaton oBaton = SignedIn(8050);
            CProjects oProjects = new CProjects(ref oBaton);
            // GENO_KEY stays at 1 from NewProjectInput. Unlike CreatedProject, this fact runs no
            // ProjectNode first.
            DataSet oInput = NewProjectInput(oProjects, "PRJ-8050");

            Assert.Equal(ReturnCode.Failure, oProjects.CreateProject(oInput));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("You have not been given the right to add on the genealogy level"));
            Assert.Equal(0, OrdersNumbered("PRJ-8050"));
        }
    }
}
