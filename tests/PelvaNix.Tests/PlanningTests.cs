using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using TaskOperations = Wrench_Shared.CEnumerator.Task.Operations;
using WBSOperations = Wrench_Shared.CEnumerator.WorkBreakdownStructure.Operations;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Planning: a project's role costs and resource loading; a work breakdown structure made for a project and read back, its tasks, and their schedule.
    /// The project row and its manager's team row are put in place directly, as CreateProject writes them (CreateProject stops at its security check, see ProjectTests).
    /// </summary>
    public class PlanningTests
    {
        internal static int PutProject(int iOrderId, string sOrderNo)
        {
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL
            {
                Query = "INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, ORDER_DESCRIPTION, GENO_KEY, PROJECT_MANAGER) VALUES ({0}, {1}, {2}, 1, 'ADMIN')",
                Parameter = new List<string> { iOrderId.ToString(), sOrderNo, "Project " + sOrderNo }
            }, new SQL
            {
                Query = "INSERT INTO ORDER_RESOURCES (ORDER_ID, LOGIN_NAME, EDIT_WBS, EDIT_PROJECT) VALUES ({0}, 'ADMIN', 1, 1)",
                Parameter = new List<string> { iOrderId.ToString() }
            } });
            return iOrderId;
        }

        internal static int CreateWBS(CWorkBreakdownStructure oWBS, int iOrderId)
        {
            DataSet oInput = null;
            Assert.Equal(ReturnCode.Success, oWBS.GetInputSchemaManageWBS(WBSOperations.CREATE, ref oInput));
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["ORDER_ID"] = iOrderId;
            oRow["REMARKS"] = "Plan of " + iOrderId;
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
            oInput.AcceptChanges();
            Assert.Equal(ReturnCode.Success, oWBS.ManageWBS(WBSOperations.CREATE, ref oInput));
            return Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"]);
        }

        [Fact]
        public void WBSCreatedForAProjectIsReadBack()
        {
            CBaton oBaton = ProjectTests.SignedIn(9410);
            int iOrderId = PutProject(94100, "PLN-94100");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);

            int iWBSId = CreateWBS(oWBS, iOrderId);
            Assert.True(iWBSId > 0);

            DataSet oDetails = null;
            ReturnCode eRead = oWBS.GetWBSDetails(new List<CEnumerator.WorkBreakdownStructure.WBSProperties> { CEnumerator.WorkBreakdownStructure.WBSProperties.Header }, iWBSId, null, null, false, ref oDetails, null);
            Assert.True(eRead == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(iOrderId.ToString(), oDetails.Tables["HEADER"].Rows[0]["ORDER_ID"].ToString());
            Assert.Equal("PLN-94100", oDetails.Tables["HEADER"].Rows[0]["ORDER_NO"].ToString());
        }

        internal static int WBSCount(int iOrderId)
        {
            CBaton oBaton = new CBaton();
            DataSet oFound = new CDBManager(ref oBaton).GetData(new List<SQL> { new SQL { Query = "SELECT WBS_ID FROM WBS_HEADER WHERE ORDER_ID = {0}", Parameter = new List<string> { iOrderId.ToString() } } }, false);
            return oFound.Tables[0].Rows.Count;
        }

        [Fact]
        public void SecondWBSForAProjectAndWBSForNoProjectAreRefused()
        {
            CBaton oBaton = ProjectTests.SignedIn(9411);
            int iOrderId = PutProject(94110, "PLN-94110");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            CreateWBS(oWBS, iOrderId);

            foreach (int iOrder in new[] { iOrderId, 94119 })
            {
                DataSet oInput = null;
                oWBS.GetInputSchemaManageWBS(WBSOperations.CREATE, ref oInput);
                oInput.Tables["INPUT_MAIN"].Rows.Add(1, iOrder, "Again");
                Assert.Equal(ReturnCode.Failure, oWBS.ManageWBS(WBSOperations.CREATE, ref oInput));
            }
            Assert.Equal(1, WBSCount(iOrderId));
            Assert.Equal(0, WBSCount(94119));
        }

        /// <summary>A session of a user of its own (USER_MSTR and login rows, the token of GenerateToken), as SecurityTests opens one.</summary>
        internal static CBaton SignedInAs(int iLoginId, out string sUser, bool bFixedUserId = false)
        {
            sUser = "W" + iLoginId + TestSession.Unique("").Trim();
            // A fixed user id (the login id) leaves the user id sequence that other tests draw on as it was.
            if (bFixedUserId)
                TestSession.Query("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, USER_ID) VALUES ({0}, {1}, {2}::int) RETURNING USER_ID", sUser, "Planner " + iLoginId, iLoginId.ToString());
            else
                TestSession.Query("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ({0}, {1}) RETURNING USER_ID", sUser, "Planner " + iLoginId);
            TestSession.Query("INSERT INTO LOGIN_DETAILS (LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, WORKSTATION_NAME, SERVER_ID) VALUES ({0}::int, {1}, '127.0.0.1', 'tests', '1') RETURNING LOGIN_ID", iLoginId.ToString(), sUser);
            CBaton oBaton = new CBaton();
            string sToken = new CAccessControl(ref oBaton).GenerateToken("1", iLoginId.ToString(), sUser, "127.0.0.1", "");
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            return oBaton;
        }

        /// <summary>The administrator gives a user task rights on a genealogy node (genealogy level, as ManageSecurity stores them).</summary>
        internal static void GrantTaskRights(int iAdminLoginId, int iGenoKey, string sUser, params CEnumerator.Task.Security[] aeRights)
        {
            CBaton oAdmin = ProjectTests.SignedIn(iAdminLoginId);
            TestSession.GrantOnNode(oAdmin, iGenoKey, sUser, aeRights.Select(e => (int)e).ToArray());
        }

        /// <summary>The administrator gives a user rights on the WBS object type (master level, as ManageSecurity stores them).</summary>
        internal static void GrantWBSRights(int iAdminLoginId, string sUser, params CEnumerator.Masters.Security[] aeRights)
        {
            CBaton oAdmin = ProjectTests.SignedIn(iAdminLoginId);
            TestSession.GrantOnMasterItem(oAdmin, (int)CEnumerator.Objects.WorkBreakdownStructure, sUser, aeRights.Select(e => (int)e).ToArray());
        }

        /// <summary>
        /// A project made from the start by CreateProject, with the user as its manager. The set-up it needs is
        /// the test's own: a project genealogy node with a revision series (DP_LEVEL_PROJECT), a customer, and the AddProject
        /// and ViewProject rights (and those the test names) on the node, which the administrator gives the user through ManageSecurity. CreateProject makes the
        /// project's WBS too; its id is returned.
        /// </summary>
        internal static int CreateProjectWithWBS(CBaton oUser, string sUser, int iAdminLoginId, int iGenoKey, string sOrderNo, params CEnumerator.Project.Security[] aeMoreRights)
        {
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION) VALUES ({0}::int, {1}::int, 1, {2}, 'Projects') ON CONFLICT DO NOTHING RETURNING GENO_KEY",
                iGenoKey.ToString(), ((int)CEnumerator.Objects.PROJECT).ToString(), "P" + iGenoKey);
            TestSession.Query("INSERT INTO DP_LEVEL_PROJECT (GENO_KEY, PROJECT_REVISION_SERIES_ID) VALUES ({0}::int, 1) ON CONFLICT DO NOTHING RETURNING GENO_KEY", iGenoKey.ToString());
            TestSession.Query("INSERT INTO DP_LEVEL_TASK (GENO_KEY) VALUES ({0}::int) ON CONFLICT DO NOTHING RETURNING GENO_KEY", iGenoKey.ToString());
            TestSession.Query("INSERT INTO CUSTOMER_MSTR (CUSTOMER_CODE, CUSTOMER_NAME) SELECT {0}::text, {0}::text WHERE NOT EXISTS (SELECT 1 FROM CUSTOMER_MSTR WHERE CUSTOMER_CODE = {0}::text) RETURNING CUSTOMER_CODE", "C" + iGenoKey);
            CBaton oAdmin = ProjectTests.SignedIn(iAdminLoginId);
            TestSession.GrantOnNode(oAdmin, iGenoKey, sUser, new[] { CEnumerator.Project.Security.AddProject }.Concat(aeMoreRights).Concat(new[] { CEnumerator.Project.Security.ViewProject }).Select(e => (int)e).ToArray());

            CProjects oProjects = new CProjects(ref oUser);
            DataSet oProject = ProjectTests.NewProjectInput(oProjects, sOrderNo);
            oProject.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] = iGenoKey;
            oProject.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"] = sUser;
            oProject.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"] = "C" + iGenoKey;
            Assert.NotEqual(ReturnCode.Failure, oProjects.CreateProject(oProject));
            return Convert.ToInt32(TestSession.Scalar("SELECT H.WBS_ID FROM WBS_HEADER H JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID WHERE O.ORDER_NO = {0}", sOrderNo));
        }

        private static IEnumerable<DataRow> LineItems(CProjects oProjects, int iOrderId, string sUser)
        {
            DataSet oDetails = null;
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, sUser, ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.LINE_ITEM }));
            return oDetails.Tables["LINEITEM_DETAILS"].Rows.Cast<DataRow>();
        }

        private static void Succeeded(ReturnCode eReturn, CBaton oBaton)
        {
            Assert.True(eReturn == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
        }

        /// <summary>ManageTask's input for an operation on one task: its schema with the INPUT_MAIN row of process 1 and the task.</summary>
        internal static DataSet TaskInput(CWorkBreakdownStructure oWBS, TaskOperations eOperation, object oTaskId)
        {
            DataSet oInput = null;
            oWBS.GetInputSchemaManageTask(eOperation, ref oInput);
            oInput.Tables["INPUT_MAIN"].Rows.Add(oInput.Tables["INPUT_MAIN"].NewRow().ItemArray.Select((o, i) => i == 0 ? 1 : i == 1 ? oTaskId : o).ToArray());
            return oInput;
        }

        /// <summary>StartWorkFlow's input (the assign input GetSchemaStartWorkFlow gives) that sends a task's first stage to the user.</summary>
        internal static DataSet StartInput(CWorkBreakdownStructure oWBS, int iTaskId, string sUser)
        {
            DataSet oStart = oWBS.GetSchemaStartWorkFlow();
            DataRow oRow = oStart.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["OBJECT_ID"] = iTaskId;
            oRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.TASK;
            oRow["WF_ID"] = 0;
            oRow["ROUTING_COMMENTS"] = "Please review";
            oRow["MAIL_REQUIRED"] = 0;
            oStart.Tables["INPUT_MAIN"].Rows.Add(oRow);
            oStart.Tables["INPUT_RESOURCES"].Rows.Add(1, sUser, 1, (int)CEnumerator.Workflow.ResourceType.Resource);
            return oStart;
        }

        /// <summary>ManageTask's update input that keeps a task's name and sets one field of its details.</summary>
        private static DataSet TaskUpdate(CWorkBreakdownStructure oWBS, int iTaskId, string sName, string sField, object oValue)
        {
            DataSet oInput = TaskInput(oWBS, TaskOperations.Update, iTaskId);
            DataRow oRow = oInput.Tables["INPUT_TASK_DETAILS"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["TASK_NAME"] = sName;
            oRow[sField] = oValue;
            oInput.Tables["INPUT_TASK_DETAILS"].Rows.Add(oRow);
            return oInput;
        }

        private static DataRow Header(CWorkBreakdownStructure oWBS, int iWBSId)
        {
            DataSet oDetails = null;
            ReturnCode eRead = oWBS.GetWBSDetails(new List<CEnumerator.WorkBreakdownStructure.WBSProperties> { CEnumerator.WorkBreakdownStructure.WBSProperties.Header }, iWBSId, null, null, false, ref oDetails, null);
            return eRead != ReturnCode.Success || oDetails.Tables["HEADER"].Rows.Count == 0 ? null : oDetails.Tables["HEADER"].Rows[0];
        }

        /// <summary>
        /// A WBS is locked (a second lock is refused), revised (before it has tasks: a task's revision is ReviseTask's), baselined twice, completed and reopened, each read
        /// back through GetWBSDetails and GetBaselineList; a WBS with no tasks is refused a baseline and is removed. The
        /// projects and their WBS are made by CreateProject; the task row is put in place directly.
        /// </summary>
        [Fact]
        public void WBSIsLockedRevisedBaselinedCompletedReopenedAndRemoved()
        {
            CBaton oBaton = SignedInAs(21000, out string sUser);
            int iEmptyWBSId = CreateProjectWithWBS(oBaton, sUser, 21003, 21000, TestSession.Unique("PLN"));
            int iWBSId = WBSForTasks(oBaton, sUser, 21004, 21000, "PLN");
            GrantWBSRights(21001, sUser, CEnumerator.Masters.Security.Edit, CEnumerator.Masters.Security.Delete, CEnumerator.Masters.Security.Revise);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);

            DataSet oUpdate = null;
            oWBS.GetInputSchemaManageWBS(WBSOperations.UPDATE, ref oUpdate);
            DataRow oEdit = oUpdate.Tables["INPUT_MAIN"].NewRow();
            oEdit["PROCESS_ID"] = 1;
            oEdit["WBS_ID"] = iWBSId;
            oEdit["REMARKS"] = "Plan after review";
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(oEdit);
            Succeeded(oWBS.ManageWBS(WBSOperations.UPDATE, ref oUpdate), oBaton);
            Assert.Equal("Plan after review", Header(oWBS, iWBSId)["REMARKS"].ToString());
            // A notification content of the WBS is kept and read back by GetWBSDetails; an unknown mail event is refused.
            oUpdate.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows.Add(1, 1, "Task scheduled", "A task of the plan is scheduled.");
            Succeeded(oWBS.ManageWBS(WBSOperations.UPDATE, ref oUpdate), oBaton);
            DataSet oNotified = null;
            Succeeded(oWBS.GetWBSDetails(new List<CEnumerator.WorkBreakdownStructure.WBSProperties> { CEnumerator.WorkBreakdownStructure.WBSProperties.Notification }, iWBSId, null, null, false, ref oNotified, null), oBaton);
            Assert.Equal("1 Task scheduled", string.Join(",", oNotified.Tables["WBS_NOTIFICATION_CONTENTS"].Rows.Cast<DataRow>().Select(r => r["MAIL_EVENT"] + " " + r["MAIL_SUBJECT"])));
            // Its users (the creator, whom CreateWBS writes) are read back by GetWBSDetails' users section.
            Succeeded(oWBS.GetWBSDetails(new List<CEnumerator.WorkBreakdownStructure.WBSProperties> { CEnumerator.WorkBreakdownStructure.WBSProperties.UsersList }, iWBSId, null, null, false, ref oNotified, null), oBaton);
            Assert.Equal(sUser, string.Join(",", oNotified.Tables["WBS_USERS"].Rows.Cast<DataRow>().Select(r => r["LOGIN_NAME"])));
            oUpdate.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows[0]["MAIL_EVENT"] = 9;
            Assert.NotEqual(ReturnCode.Success, oWBS.ManageWBS(WBSOperations.UPDATE, ref oUpdate));
            Assert.Contains("The mail event is not among the notifications of the work breakdown structure.", oBaton.Messages.Select(m => m.ToString()));
            oUpdate.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows.Clear();
            oEdit["ORDER_ID"] = Header(oWBS, iEmptyWBSId)["ORDER_ID"];
            Assert.NotEqual(ReturnCode.Success, oWBS.ManageWBS(WBSOperations.UPDATE, ref oUpdate));
            Assert.Contains("You cannot update the project of a work breakdown structure that has resources.", oBaton.Messages.Select(m => m.ToString()));
            Assert.Contains("The project already has a work breakdown structure.", oBaton.Messages.Select(m => m.ToString()));

            Wrench_DataContract.WorkBreakdownStructure.WBS oLock = new Wrench_DataContract.WorkBreakdownStructure.WBS { PROCESS_ID = 1, wbsHeader = new Wrench_DataContract.WorkBreakdownStructure.WBSHeader { WBS_ID = iWBSId, IS_LOCKED = 1 } };
            Succeeded(oWBS.LockUnlockWBS(oLock), oBaton);
            Assert.Equal(ReturnCode.Failure, oWBS.LockUnlockWBS(oLock));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m == "The work breakdown structure is locked by Planner 21000.");
            oLock.wbsHeader.IS_LOCKED = 0;
            Succeeded(oWBS.LockUnlockWBS(oLock), oBaton);

            DataTable oErrors = null;
            Succeeded(oWBS.ReviseWBS(iWBSId, "Scope grew", ref oErrors), oBaton);
            Assert.Equal(1, Convert.ToInt32(Header(oWBS, iWBSId)["WBS_REVNO"]));
            // Its tasks are made by ManageTask; the WBS is completed once CompleteTask has completed each of them.
            Succeeded(CreateTask(oWBS, iWBSId, "Survey", 21010, out int iSurveyId), oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Design", 21010, out int iDesignId), oBaton);
            Succeeded(oWBS.CompleteTask(CompleteTaskInput(oWBS, iSurveyId)), oBaton);
            Assert.NotEqual(ReturnCode.Success, oWBS.CompleteWBS(iWBSId));
            Assert.Contains("Every task of the work breakdown structure must be completed before it is completed.", oBaton.Messages.Select(m => m.ToString()));
            Succeeded(oWBS.CompleteTask(CompleteTaskInput(oWBS, iDesignId)), oBaton);

            foreach (string sComment in new[] { "Plan of record", "After revision" })
            {
                DataSet oBaseline = new DataSet();
                oBaseline.Tables.Add("INPUT_MAIN").Columns.AddRange(new[] { new DataColumn("PROCESS_ID", typeof(int)), new DataColumn("WBS_ID", typeof(int)), new DataColumn("COMMENTS", typeof(string)) });
                oBaseline.Tables["INPUT_MAIN"].Rows.Add(1, iWBSId, sComment);
                Succeeded(oWBS.BaselineWBS(oBaseline), oBaton);
                oBaseline.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"] = iEmptyWBSId;
                Assert.NotEqual(ReturnCode.Success, oWBS.BaselineWBS(oBaseline));
            }
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m == "The work breakdown structure has no tasks to keep in a baseline.");
            DataSet oBaselines = null;
            Succeeded(oWBS.GetBaselineList(iWBSId, ref oBaselines), oBaton);
            Assert.Equal(new[] { "1 Plan of record", "2 After revision" }, oBaselines.Tables[0].Rows.Cast<DataRow>().Select(r => r["BASELINE_NO"] + " " + r["COMMENTS"]));

            Succeeded(oWBS.CompleteWBS(iWBSId), oBaton);
            Assert.Equal((int)CEnumerator.WBSStatus.CLOSED, Convert.ToInt32(Header(oWBS, iWBSId)["STATUS"]));
            Succeeded(oWBS.ReopenWBS(iWBSId), oBaton);
            Assert.Equal((int)CEnumerator.WorkBreakdownStructure_Status.STARTED, Convert.ToInt32(Header(oWBS, iWBSId)["STATUS"]));

            DataSet oRemove = null;
            oWBS.GetInputSchemaManageWBS(WBSOperations.REMOVE, ref oRemove);
            oRemove.Tables["INPUT_MAIN"].Rows.Add(1, iEmptyWBSId);
            Succeeded(oWBS.ManageWBS(WBSOperations.REMOVE, ref oRemove), oBaton);
            Assert.Null(Header(oWBS, iEmptyWBSId));
            Assert.NotNull(Header(oWBS, iWBSId));
            // The last child of a summary task is removed by ManageTask, which asks for the summary task's completion to be recalculated;
            // a WBS that holds tasks, a summary task with a started child among them, is removed with them and the run (each through ManageTask's removal).
            Succeeded(CreateTask(oWBS, iWBSId, "Phase", 21010, out int iPhaseId, (oRow, oInput) => { oRow["IS_SUMMARY"] = 1; oRow["WBS_CODE"] = "PHASE"; }), oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Dig", 21010, out int iDigId, (oRow, oInput) => oRow["PARENT_ID"] = iPhaseId), oBaton);
            DataSet oDelete = TaskInput(oWBS, TaskOperations.Delete, iDigId);
            Succeeded(oWBS.ManageTask(ref oDelete, TaskOperations.Delete), oBaton);
            Assert.Equal(iPhaseId + " " + (int)CEnumerator.Objects.Task + " 1", TestSession.Scalar("SELECT OBJECT_ID || ' ' || OBJECT_TYPE || ' ' || OPERATION_ID FROM SCHEDULED_PROCESS_LIST ORDER BY BACKGROUND_PROCESS_ID DESC LIMIT 1"));
            int iTeamId = ChangeRequestTests.ReleasedTeam(21007);
            GrantTaskRights(21008, 21010, sUser, CEnumerator.Task.Security.View, CEnumerator.Task.Security.DELETE, CEnumerator.Task.Security.START_WORKFLOW, CEnumerator.Task.Security.FLUSH_WORKFLOW);
            Succeeded(CreateTask(oWBS, iWBSId, "Pour", 21010, out int iPourId, (oRow, oInput) => { oRow["PARENT_ID"] = iPhaseId; oRow["WF_TEAM_ID"] = iTeamId; }), oBaton);
            Succeeded(oWBS.StartWorkFlow(StartInput(oWBS, iPourId, sUser)), oBaton);
            string sRunId = RunOf(iPourId);
            oRemove.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"] = iWBSId;
            Succeeded(oWBS.ManageWBS(WBSOperations.REMOVE, ref oRemove), oBaton);
            Assert.Null(Header(oWBS, iWBSId));
            Assert.Equal(0L, TestSession.Scalar("SELECT count(*) FROM WBS_DETAILS WHERE WBS_ID = {0}::int", iWBSId.ToString()));
            Assert.Equal("", RunLeft(sRunId));
        }

        /// <summary>
        /// A project's role costs and its resource loading. Two roles get a cost (ManageRoleCost), read back through
        /// GetProjectDetails; a role that does not exist is refused. Two roles are booked on the project (ManageResourceLoading,
        /// the project booking by roles), read back through GetResourceBookingComparison; a booking of a role that does not
        /// exist is refused. The first booking's hours are spread over dates (ManageResDistributionDetails) and read back through
        /// GetResourceLoadingDetails. Two line items are added, changed and accepted (ManageLineItems), read back through GetProjectDetails,
        /// and linked to documents. The project is made by CreateProject, the roles are the test's own.
        /// </summary>
        [Fact]
        public void RoleCostsAndResourceLoadingOfAProjectAreReadBack()
        {
            CBaton oBaton = SignedInAs(21200, out string sUser);
            int iWBSId = CreateProjectWithWBS(oBaton, sUser, 21201, 21200, TestSession.Unique("RES"), CEnumerator.Project.Security.TimeBooking);
            int iOrderId = Convert.ToInt32(TestSession.Scalar("SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = {0}::int", iWBSId.ToString()));
            foreach (int iGroup in new[] { 21200, 21201 })
            {
                TestSession.Query("INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_NAME) VALUES ({0}::int, {1}) ON CONFLICT DO NOTHING RETURNING GROUP_CODE", iGroup.ToString(), "Role " + iGroup);
            }
            CProjects oProjects = new CProjects(ref oBaton);

            foreach (int iGroup in new[] { 21200, 21201, 21299 })
            {
                DataSet oCost = oProjects.GetSchemaManageRoleCost();
                oCost.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
                oCost.Tables["INPUT_ADD_ROLE_COST"].Rows.Add(1, iGroup, 50 + iGroup % 10, DBNull.Value, 75);
                ReturnCode eCost = oProjects.ManageRoleCost(oCost);
                Assert.True((eCost == ReturnCode.Success) == (iGroup != 21299), string.Join(" | ", oBaton.Messages));
            }
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m == "A role of the role costs does not exist or is given twice.");
            DataSet oDetails = null;
            Succeeded(oProjects.GetProjectDetails(iOrderId, sUser, ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.IncludeRoleCosts }), oBaton);
            Assert.Equal(new[] { "21200 50.00 Role 21200", "21201 51.00 Role 21201" }, oDetails.Tables["ROLE_COST_DETAILS"].Rows.Cast<DataRow>().Select(r => r["GROUP_ID"] + " " + r["COST"] + " " + r["GROUP_NAME"]));

            foreach (int iGroup in new[] { 21200, 21201, 21299 })
            {
                DataSet oLoading = oProjects.GetSchemaManageResourceLoading();
                oLoading.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
                DataRow oBooking = oLoading.Tables["INPUT_ADD_RESOURCE_BOOKING"].NewRow();
                oBooking["PROCESS_ID"] = 1;
                oBooking["RESOURCE_ID"] = iGroup;
                oBooking["BUDGETED_DURATION"] = 40 + iGroup % 10;
                oLoading.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Add(oBooking);
                ReturnCode eLoading = oProjects.ManageResourceLoading(oLoading);
                Assert.True((eLoading == ReturnCode.Success) == (iGroup != 21299), string.Join(" | ", oBaton.Messages));
            }
            DataSet oComparison = null;
            Succeeded(oProjects.GetResourceBookingComparison(iOrderId, "21200", ref oComparison), oBaton);
            Assert.Equal(new[] { "21200 40", "21201 41" }, oComparison.Tables["BOOKING_SUMMARY"].Rows.Cast<DataRow>().OrderBy(r => r["RESOURCE_ID"].ToString()).Select(r => r["RESOURCE_ID"] + " " + Convert.ToDecimal(r["BUDGETED_DURATION"]).ToString("0")));
            DataSet oList = null;
            Succeeded(oProjects.GetResourceLoadingList(iOrderId, ref oList), oBaton);
            Assert.Equal(new[] { "21200 40", "21201 41" }, oList.Tables[0].Rows.Cast<DataRow>().Select(r => r["RESOURCE_ID"] + " " + Convert.ToDecimal(r["BUDGETED_DURATION"]).ToString("0")).OrderBy(s => s));
            // Time booked on the project itself keeps it booking at project level: UpdateProject to task level (1) is refused (Projects #219, 170).
            DataSet oLevel = ProjectTests.ProjectInput(oProjects.GetSchemaUpdateProject(), iOrderId);
            oLevel.Tables["INPUT_MAIN"].Rows[0]["TIME_BOOKING_LEVEL"] = 1;
            Assert.NotEqual(ReturnCode.Success, oProjects.UpdateProject(oLevel));
            Assert.Contains("The project has time booked on the project itself (project bookings, or time logs on no task), which booking at task level cannot read: it cannot be set to book time at task level.", oBaton.Messages.Select(m => m.ToString()));
            Succeeded(oProjects.GetProjectDetails(iOrderId, sUser, ref oDetails), oBaton);
            Assert.NotEqual("1", oDetails.Tables["ORDER_DETAILS"].Rows[0]["TIME_BOOKING_LEVEL"].ToString());
            // A booking's plan dates and hours are changed through the update table of the same schema (it typed them as whole numbers,
            // so no date could be given), read back by the list; a uniform spread with no week day is refused.
            int iSecond = Convert.ToInt32(TestSession.Scalar("SELECT ORDER_GROUP_BOOKING_ID FROM ORDER_GROUP_BOOKING WHERE ORDER_ID = {0}::int AND GROUP_ID = 21201", iOrderId.ToString()));
            foreach (object oWeek in new object[] { DBNull.Value, 1 })
            {
                DataSet oChange = oProjects.GetSchemaManageResourceLoading();
                oChange.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
                DataRow oRow = oChange.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].NewRow();
                oRow["PROCESS_ID"] = 1; oRow["BOOKING_ID"] = iSecond; oRow["PLAN_START_DATE"] = new DateTime(2026, 3, 2); oRow["PLAN_FINISH_DATE"] = new DateTime(2026, 3, 27);
                oRow["BUDGETED_DURATION"] = 41.5m; oRow["DISTRIBUTION_INTERVAL"] = 0; oRow["WEEK"] = oWeek;
                oChange.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows.Add(oRow);
                Assert.True((oProjects.ManageResourceLoading(oChange) == ReturnCode.Success) == (oWeek != DBNull.Value), string.Join(" | ", oBaton.Messages));
            }
            Assert.Contains("The distribution setting of the booking is not valid: a uniform spread needs a week day (WEEK) from 0 to 6.", oBaton.Messages.Select(m => m.ToString()));
            Succeeded(oProjects.GetResourceLoadingList(iOrderId, ref oList), oBaton);
            Assert.Contains("21201 41.5", oList.Tables[0].Rows.Cast<DataRow>().Select(r => r["RESOURCE_ID"] + " " + Convert.ToDecimal(r["BUDGETED_DURATION"]).ToString("0.0")));
            // One call removing the second booking and changing the first does both.
            DataSet oBoth = oProjects.GetSchemaManageResourceLoading();
            oBoth.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            DataRow oGone = oBoth.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].NewRow();
            oGone["PROCESS_ID"] = 1; oGone["BOOKING_ID"] = iSecond;
            oBoth.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows.Add(oGone);
            DataRow oKept = oBoth.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].NewRow();
            oKept["PROCESS_ID"] = 1; oKept["BOOKING_ID"] = TestSession.Scalar("SELECT ORDER_GROUP_BOOKING_ID FROM ORDER_GROUP_BOOKING WHERE ORDER_ID = {0}::int AND GROUP_ID = 21200", iOrderId.ToString()); oKept["BUDGETED_DURATION"] = 40;
            oBoth.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows.Add(oKept);
            Succeeded(oProjects.ManageResourceLoading(oBoth), oBaton);
            Succeeded(oProjects.GetResourceLoadingList(iOrderId, ref oList), oBaton);
            Assert.Equal(new[] { "21200 40" }, oList.Tables[0].Rows.Cast<DataRow>().Select(r => r["RESOURCE_ID"] + " " + Convert.ToDecimal(r["BUDGETED_DURATION"]).ToString("0")));
            // A role's actual hours on the project are read back by the role actual list and details.
            TestSession.Query("INSERT INTO ORDER_GROUP_ACTUAL (ORDER_GROUP_ACTUAL_ID, ORDER_ID, GROUP_ID, ACTUAL_DATE, ACTUAL_DURATION) VALUES (21200, {0}::int, 21200, '2026-03-02', 6) RETURNING ORDER_GROUP_ACTUAL_ID", iOrderId.ToString());
            Succeeded(oProjects.GetRoleActualDurationList(" AND ORDER_ID = " + iOrderId, ref oList), oBaton);
            Succeeded(oProjects.GetRoleActualDurationDetails(21200, ref oDetails), oBaton);
            Assert.Equal("21200 6,21200 6", Convert.ToInt32(oList.Tables[0].Rows[0]["GROUP_ID"]) + " " + Convert.ToDecimal(oList.Tables[0].Rows[0]["ACTUAL_DURATION"]).ToString("0") + "," + oDetails.Tables[0].Rows[0]["GROUP_ID"] + " " + Convert.ToDecimal(oDetails.Tables[0].Rows[0]["ACTUAL_DURATION"]).ToString("0"));

            // The hours of the first booking are spread over two dates (ManageResDistributionDetails), read back by GetResourceLoadingDetails;
            // a date with more hours than the booking has is refused.
            int iBookingId = Convert.ToInt32(TestSession.Scalar("SELECT ORDER_GROUP_BOOKING_ID FROM ORDER_GROUP_BOOKING WHERE ORDER_ID = {0}::int AND GROUP_ID = 21200", iOrderId.ToString()));
            foreach (decimal dFirst in new[] { 25m, 45m })
            {
                DataSet oSpread = oProjects.GetSchemaManageResDistributionDetails();
                oSpread.Tables["INPUT_MAIN"].Rows.Add(1, iBookingId);
                oSpread.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows.Add(1, 1, new DateTime(2026, 3, 6), dFirst, dFirst);
                oSpread.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows.Add(1, 2, new DateTime(2026, 3, 13), 40 - dFirst, 40 - dFirst);
                Assert.True((oProjects.ManageResDistributionDetails(oSpread) == ReturnCode.Success) == (dFirst == 25m), string.Join(" | ", oBaton.Messages));
            }
            Assert.Contains("The budgeted hours of a date are more than the budgeted hours of the booking.", oBaton.Messages.Select(m => m.ToString()));
            DataSet oSpreadDetails = null;
            Succeeded(oProjects.GetResourceLoadingDetails(iBookingId, ref oSpreadDetails), oBaton);
            Assert.Equal(new[] { "1 25", "2 15" }, oSpreadDetails.Tables["DISTRIBUTION_DTL"].Rows.Cast<DataRow>().Select(r => r["SL_NO"] + " " + Convert.ToDecimal(r["BUDGETED_DURATION"]).ToString("0")));

            // Two line items are added to the project (ManageLineItems), the first is changed and the second accepted, read back by
            // GetProjectDetails; a change naming a user who does not exist is refused.
            DataSet oAdd = oProjects.GetSchemaManageLineItems();
            oAdd.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            oAdd.Tables["ADD_LINE_ITEMS"].Rows.Add(1, DBNull.Value, 0, "Pump", "EA", "P-1", 4, DBNull.Value, new DateTime(2026, 4, 1), sUser, DBNull.Value);
            oAdd.Tables["ADD_LINE_ITEMS"].Rows.Add(1, DBNull.Value, 0, "Valve", "EA", "V-1", 2, DBNull.Value, new DateTime(2026, 4, 2), sUser, DBNull.Value);
            Succeeded(oProjects.ManageLineItems(oAdd), oBaton);
            int[] aiItems = LineItems(oProjects, iOrderId, sUser).Select(r => Convert.ToInt32(r["ORD_LINE_ITEM_ID"])).ToArray();
            foreach (string sCompletedBy in new[] { "NOBODY-21200", sUser })
            {
                DataSet oChange = oProjects.GetSchemaManageLineItems();
                oChange.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
                oChange.Tables["UPDATE_LINE_ITEMS"].Rows.Add(1, aiItems[0], "P-2", "6", "Pump set", "SET", "2026-03-20", "2026-04-10", sCompletedBy, "2026-03-21");
                oChange.Tables["ACCEPT_LINE_ITEMS"].Rows.Add(1, aiItems[1]);
                Assert.True((oProjects.ManageLineItems(oChange) == ReturnCode.Success) == (sCompletedBy == sUser), string.Join(" | ", oBaton.Messages));
            }
            Assert.Contains("A user who completed a line item does not exist.", oBaton.Messages.Select(m => m.ToString()));
            Assert.Equal(new[] { "P-2 Pump set 6.00 2 " + sUser, "V-1 Valve 2.00 1 " + sUser }, LineItems(oProjects, iOrderId, sUser).Select(r => r["CUSTOMER_PART_NUMBER"] + " " + r["DESCRIPTION"] + " " + r["QUANTITY"] + " " + r["LINE_ITEM_STATUS"] + " " + r["COMPLETED_BY"]));

            // The first line item is linked to two documents at their revisions and detached from one.
            TestSession.Query("INSERT INTO DOC_INFO (IDOC_ID, ORDER_ID, INT_REV_NO) VALUES (21200, {0}::int, 2), (21201, {0}::int, 0) RETURNING IDOC_ID", iOrderId.ToString());
            foreach (string sTable in new[] { "LINK_LINE_ITEMS_DOCS", "DETACH_LINE_ITEMS_DOCS" })
            {
                DataSet oItems = oProjects.GetSchemaManageLineItems();
                oItems.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
                oItems.Tables[sTable].Rows.Add(1, aiItems[0], 21201);
                if (sTable == "LINK_LINE_ITEMS_DOCS")
                {
                    oItems.Tables[sTable].Rows.Add(1, aiItems[0], 21200);
                }
                Succeeded(oProjects.ManageLineItems(oItems), oBaton);
            }
            Assert.Equal("21200 2", TestSession.Scalar("SELECT string_agg(IDOC_ID || ' ' || INT_REV_NO, '|') FROM ORDER_LINE_ITEMS_DOCUMENTS WHERE ORD_LINE_ITEM_ID = {0}::int", aiItems[0].ToString()).ToString());
            DataSet oUnknown = oProjects.GetSchemaManageLineItems();
            oUnknown.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            oUnknown.Tables["LINK_LINE_ITEMS_DOCS"].Rows.Add(1, aiItems[0], 21299);
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageLineItems(oUnknown));
            Assert.Contains("A document of the request does not exist.", oBaton.Messages.Select(m => m.ToString()));
        }

        /// <summary>
        /// Two tasks are created by ManageTask in a WBS that CreateProject made and take serial numbers 1 and 2 (GetWBSDetails pages them);
        /// the first takes two correspondences by ManageTask's update, read back by GetTaskDetails, then loses one and has its
        /// captions changed; a detach of a reply in a thread takes it out of the thread; a detach of an unknown correspondence and an unknown related minute item are refused;
        /// a task with no name is refused; a new task past its forecast start is listed as behind schedule, and a finished one is refused a workflow team;
        /// a related item's weightage is updated, and a task with none is refused; three users are given to the task's access list (not one who is no resource of the project, nor one twice) and one taken off, and a user not on it is refused the task; two users are given to the task as its resources, one has his duration changed and the other is taken off again.
        /// The user is given the WBS edit right and the task create right on a task genealogy node.
        /// </summary>
        [Fact]
        public void TasksCreatedInAWBSTakeTheNextPlaces()
        {
            CBaton oBaton = SignedInAs(21500, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 21501, 21500, "TSK");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            int iFirstTaskId = 0;
            foreach (string sName in new[] { "Survey", "Design", "" })
            {
                ReturnCode eCreate = CreateTask(oWBS, iWBSId, sName, 21500 + 10, out int iTaskId);
                Assert.True(eCreate == (sName == "" ? ReturnCode.Failure : ReturnCode.Success), string.Join(" | ", oBaton.Messages));
                iFirstTaskId = iFirstTaskId == 0 ? iTaskId : iFirstTaskId;
            }
            // A task planned to start before its project (5 January 2026) is refused with its message.
            Assert.NotEqual(ReturnCode.Success, CreateTask(oWBS, iWBSId, "Early", 21510, out _, (oRow, oInput) => { oRow["PLAN_START_DATE"] = new DateTime(2025, 12, 1); oRow["PLAN_FINISH_DATE"] = new DateTime(2026, 1, 9); }));
            Assert.Contains("The plan start date of the task is before the start date of the project.", oBaton.Messages.Select(m => m.ToString()));
            // So is a task with an approval requirement code that is not one of the project's.
            Assert.NotEqual(ReturnCode.Success, CreateTask(oWBS, iWBSId, "Coded", 21510, out _, (oRow, oInput) => oRow["APR_REQ_CODE"] = "NOCODE"));
            Assert.Contains("The approval requirement code is not one of the project's.", oBaton.Messages.Select(m => m.ToString()));
            DataSet oTasks = null;
            Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME" }, false, ref oTasks), oBaton);
            Assert.Equal(new[] { "1 Survey 1", "2 Design 1" }, oTasks.Tables["TASKS"].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["SLNO"])).Select(r => r["SLNO"] + " " + r["TASK_NAME"] + " " + r["CAN_EDIT"]));
            // A new task is not started (STATUS 0): once its forecast start has passed, the behind-schedule filter lists it.
            TestSession.Query("UPDATE WBS_DETAILS SET FORECAST_START_DATE = now() + CASE WHEN TASK_NAME = 'Survey' THEN interval '-1 day' ELSE interval '1 day' END, FORECAST_FINISH_DATE = now() + interval '9 day' WHERE WBS_ID = {0}::int RETURNING TASK_ID", iWBSId.ToString());
            DataSet oFilter = new DataSet();
            oFilter.Tables.Add("INPUT_MAIN").Columns.AddRange(new[] { new DataColumn("CONDITION"), new DataColumn("VALUE") });
            oFilter.Tables["INPUT_MAIN"].Rows.Add((int)CEnumerator.FilterCondition.FORECAST_BEHIND_SCHEDULE, 1);
            Succeeded(oWBS.GetTaskList(iWBSId, oFilter, new[] { "TASK_NAME" }, false, ref oTasks), oBaton);
            Assert.Equal(new[] { "Survey" }, oTasks.Tables["TASKS"].Rows.Cast<DataRow>().Select(r => r["TASK_NAME"].ToString()));
            // A task selection (the ids the filter loads into the temporary table #TASK_LIST, CORE_DOCUMENT #2095) lists those tasks alone.
            oFilter.Tables["INPUT_MAIN"].Rows[0].ItemArray = new object[] { (int)CEnumerator.FilterCondition.TASK_SELECTION, iFirstTaskId + ",0" };
            Succeeded(oWBS.GetTaskList(iWBSId, oFilter, new[] { "TASK_NAME" }, false, ref oTasks), oBaton);
            Assert.Equal(new[] { "Survey" }, oTasks.Tables["TASKS"].Rows.Cast<DataRow>().Select(r => r["TASK_NAME"].ToString()));
            // A task completed by CompleteTask (STATUS 4) is given no workflow team (ValidateUpdateTask, WBS 240).
            Succeeded(CreateTask(oWBS, iWBSId, "Done", 21510, out int iDoneId), oBaton);
            Succeeded(oWBS.CompleteTask(CompleteTaskInput(oWBS, iDoneId)), oBaton);
            DataSet oFinished = TaskInput(oWBS, TaskOperations.Update, iDoneId);
            DataRow oTeam = oFinished.Tables["INPUT_TASK_DETAILS"].NewRow();
            oTeam["PROCESS_ID"] = 1;
            oTeam["TASK_NAME"] = "Done";
            oTeam["WF_TEAM_ID"] = 1;
            oFinished.Tables["INPUT_TASK_DETAILS"].Rows.Add(oTeam);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oWBS.ManageTask(ref oFinished, TaskOperations.Update));
            Assert.Contains("A finished task cannot be given a workflow.", oBaton.Messages.Select(m => m.ToString()));
            // The update sets a task's completion by hand (a task with no child tasks, WBS #2@CWorkBreakdownStructure.ValidateUpdateTask); 150 percent,
            // and the completion of a summary task with a child task, are refused.
            Succeeded(CreateTask(oWBS, iWBSId, "Phase", 21510, out int iPhaseId, (oRow, oInput) => { oRow["IS_SUMMARY"] = 1; oRow["WBS_CODE"] = "PHASE"; }), oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Dig", 21510, out _, (oRow, oInput) => oRow["PARENT_ID"] = iPhaseId), oBaton);
            foreach (int iPercent in new[] { 150, 30, 40 })
            {
                DataSet oProgress = TaskUpdate(oWBS, iPercent == 30 ? iPhaseId : iFirstTaskId, iPercent == 30 ? "Phase" : "Survey", "PERCENT_COMPLETED", iPercent);
                oBaton.Messages.Clear();
                Assert.True((oWBS.ManageTask(ref oProgress, TaskOperations.Update) == ReturnCode.Success) == (iPercent == 40), string.Join(" | ", oBaton.Messages));
                Assert.Equal(iPercent == 40 ? new string[0] : new[] { iPercent == 150 ? "The percentage completed must be between 0 and 100."
                    : "The completion of the task comes from its child tasks, its workflow or its linked documents, so it cannot be changed by hand.",
                    "The completion of a summary task is rolled up from its child tasks unless its actuals are edited by hand." }.Take(iPercent == 30 ? 2 : 1), oBaton.Messages.Select(m => m.ToString()));
            }
            // A weekly beta interval (0, as a task's BETA_INTERVAL numbers a week) is taken; 2 is none the update knows.
            foreach (int iInterval in new[] { 2, 0 })
            {
                DataSet oInterval = TaskUpdate(oWBS, iFirstTaskId, "Survey", "BETA_INTERVAL", iInterval);
                oBaton.Messages.Clear();
                Assert.True((oWBS.ManageTask(ref oInterval, TaskOperations.Update) == ReturnCode.Success) == (iInterval == 0), string.Join(" | ", oBaton.Messages));
            }
            // It changes a summary task's WBS code to one no other task has (WBS #9@CWorkBreakdownStructure.ValidateUpdateTask); one in use is refused.
            TestSession.Query("UPDATE WBS_DETAILS SET WBS_CODE = 'SURVEY' WHERE TASK_ID = {0}::int RETURNING TASK_ID", iFirstTaskId.ToString());
            foreach (string sCode in new[] { "SURVEY", "YARD" })
            {
                DataSet oCode = TaskUpdate(oWBS, iPhaseId, "Phase", "WBS_CODE", sCode);
                oBaton.Messages.Clear();
                Assert.True((oWBS.ManageTask(ref oCode, TaskOperations.Update) == ReturnCode.Success) == (sCode == "YARD"), string.Join(" | ", oBaton.Messages));
                Assert.Equal(sCode == "YARD" ? new string[0] : new[] { "The WBS code is already used by another task of the work breakdown structure." }, oBaton.Messages.Select(m => m.ToString()));
            }
            // A summary task planned by hand (PLANNING_MODE 1, not scheduled automatically) takes forecast dates unchecked-in; one rolled up from its children (0) is refused
            // (WorkBreakdownStructure.PlanningMode had 1 as ACTIVE, the rolled-up mode, so a summary task planned by hand was refused).
            foreach (int iMode in new[] { 0, 1 })
            {
                TestSession.Query("UPDATE WBS_DETAILS SET PLANNING_MODE = {1}::int, AUTO_SCHEDULE_ENABLED = 0 WHERE TASK_ID = {0}::int RETURNING TASK_ID", iPhaseId.ToString(), iMode.ToString());
                DataSet oForecast = TaskUpdate(oWBS, iPhaseId, "Phase", "FORECAST_START_DATE", new DateTime(2026, 4, 1));
                oForecast.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"] = new DateTime(2026, 4, 30);
                oBaton.Messages.Clear();
                Assert.True((oWBS.ManageTask(ref oForecast, TaskOperations.Update) == ReturnCode.Success) == (iMode == 1), string.Join(" | ", oBaton.Messages));
                Assert.Equal(iMode == 1 ? new string[0] : new[] { "The dates of a summary task roll up from its child tasks: they cannot be changed by hand unless it is planned by hand or checked in for schedule editing." }, oBaton.Messages.Select(m => m.ToString()));
            }
            // A system made for the project by ManageSystem (level 0, its LEVEL_0 column) is stored on the task: the task log names it by its code (CWBS #5
            // gives the old names the log compares), and GetTaskList reads its level back (SYSTEM_LEVEL_0, the task's system OS in CORE_WORKBREAKDOWN_STRUCTURE #7).
            TestSession.Query("INSERT INTO PART_GROUP_MSTR (GROUP_ID, GROUP_CODE, GROUP_DESC) VALUES (70680, 'S70680', 'System 70680') ON CONFLICT DO NOTHING RETURNING GROUP_ID");
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet oSystems = ProjectTests.ProjectInput(oProjects.GetSchemaManageSystem(), Convert.ToInt32(TestSession.Scalar("SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = {0}::int", iWBSId.ToString())));
            oSystems.Tables["ADD_SYSTEM"].Rows.Add(oSystems.Tables["ADD_SYSTEM"].NewRow().ItemArray.Select((o, i) => oSystems.Tables["ADD_SYSTEM"].Columns[i].ColumnName switch { "PROCESS_ID" => 1, "SYSTEM_CODE" => "S70680", "QTY" => 1, _ => o }).ToArray());
            Succeeded(oProjects.ManageSystem(oSystems), oBaton);
            DataSet oSystem = TaskUpdate(oWBS, iFirstTaskId, "Survey", "SYSTEM_ID", TestSession.Scalar("SELECT ORD_SYS_ID FROM ORDER_SYSTEM WHERE SYSTEM_CODE = 'S70680'"));
            oBaton.Messages.Clear();
            Succeeded(oWBS.ManageTask(ref oSystem, TaskOperations.Update), oBaton);
            Assert.Empty(oBaton.Messages);
            Assert.Equal(1, Convert.ToInt32(TestSession.Scalar("SELECT COUNT(*) FROM WBS_OPERATION_LOG WHERE OBJECT_ID = {0}::int AND DESCRIPTION LIKE '%SYSTEM_ID: to S70680%'", iFirstTaskId.ToString())));
            Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME", "PERCENT_COMPLETED", "WBS_CODE", "SYSTEM_LEVEL_0" }, false, ref oTasks), oBaton);
            Assert.Equal(40, Convert.ToInt32(oTasks.Tables["TASKS"].Select("TASK_NAME = 'Survey'")[0]["PERCENT_COMPLETED"]));
            Assert.Equal("S70680", oTasks.Tables["TASKS"].Select("TASK_NAME = 'Survey'")[0]["SYSTEM_LEVEL_0"]);
            Assert.Equal("YARD", oTasks.Tables["TASKS"].Select("TASK_NAME = 'Phase'")[0]["WBS_CODE"]);
            // An actual start of a plain task in the future is refused (its actual dates are checked once IsSummary reads a plain task's 0).
            DataSet oFuture = TaskUpdate(oWBS, iFirstTaskId, "Survey", "ACT_START_DATE", DateTime.Today.AddDays(10));
            Assert.NotEqual(ReturnCode.Success, oWBS.ManageTask(ref oFuture, TaskOperations.Update));
            Assert.Contains("The actual start date of the task cannot be after today.", oBaton.Messages.Select(m => m.ToString()));
            // GetWBSDetails lists the tasks a page at a time (one a page: the second is Design), each with its external link.
            TestSession.Query("INSERT INTO WBS_TASK_EXTERNAL_LINKS (TASK_ID, EXT_LINK_ID, EXT_LINK_TYPE) SELECT TASK_ID, 'JIRA-7', 1 FROM WBS_DETAILS WHERE WBS_ID = {0}::int AND TASK_NAME = 'Design' RETURNING TASK_ID", iWBSId.ToString());
            DataSet oPage = null;
            Succeeded(oWBS.GetWBSDetails(new List<CEnumerator.WorkBreakdownStructure.WBSProperties> { CEnumerator.WorkBreakdownStructure.WBSProperties.TasksList }, iWBSId, null, new[] { "TASK_NAME" }, false, ref oPage, null, 1, 2), oBaton);
            Assert.Equal(new[] { "Design JIRA-7" }, oPage.Tables["TASKS"].Rows.Cast<DataRow>().Select(r => r["TASK_NAME"] + " " + r["EXT_LINK_ID"]));
            // The update of ManageTask attaches a correspondence (ATTACH_CORRESPONDENCE) at its document's revision;
            // a second update attaches a second, and GetTaskDetails reads both back (CORRESPONDENCE_DETAILS).
            foreach (int iCorrId in new[] { 67460, 67461 })
            {
                TestSession.Query("INSERT INTO DOC_INFO (IDOC_ID, INT_REV_NO) VALUES ({0}::int, 2) RETURNING IDOC_ID", iCorrId.ToString());
                TestSession.Query("INSERT INTO DOC_CORRESPONDENCE (CORR_ID, IDOC_ID) VALUES ({0}::int, {0}::int) RETURNING CORR_ID", iCorrId.ToString());
                DataSet oUpdate = TaskInput(oWBS, TaskOperations.Update, iFirstTaskId);
                oUpdate.Tables["ATTACH_CORRESPONDENCE"].Rows.Add(1, iCorrId, "Letters");
                Assert.True(oWBS.ManageTask(ref oUpdate, TaskOperations.Update) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            }
            DataSet oDetails = null;
            Succeeded(oWBS.GetTaskDetails(new List<CEnumerator.Task.TaskProperties> { CEnumerator.Task.TaskProperties.CorrespondenceDetails }, ref oDetails, iFirstTaskId, 0), oBaton);
            Assert.Equal(new[] { "67460 2 Letters", "67461 2 Letters" }, oDetails.Tables["CORRESPONDENCE_DETAILS"].Rows.Cast<DataRow>().Select(r => r["CORR_ID"] + " " + r["INT_REV_NO"] + " " + r["GROUP_CAPTION"]));
            // Asked without a revision, the task's current one is read (ManageWorkBreakdownStructure #2); an unknown task is refused.
            oDetails = null;
            Succeeded(oWBS.GetTaskDetails(new List<CEnumerator.Task.TaskProperties> { CEnumerator.Task.TaskProperties.CorrespondenceDetails }, ref oDetails, iFirstTaskId), oBaton);
            Assert.Equal(2, oDetails.Tables["CORRESPONDENCE_DETAILS"].Rows.Count);
            Assert.NotEqual(ReturnCode.Success, oWBS.GetTaskDetails(new List<CEnumerator.Task.TaskProperties> { CEnumerator.Task.TaskProperties.CorrespondenceDetails }, ref oDetails, 67619));
            Assert.Contains("The task could not be read: The task does not exist.", oBaton.Messages.Select(m => m.ToString()));
            // One update detaches the first and renames the caption group "Letters"; a detach of a correspondence that does not
            // exist is refused and its request's caption change is not made; a change with no group clears every caption.
            foreach (object[] aoChange in new[] { new object[] { 67460, "Letters", "Site letters", "Site letters" }, new object[] { 67619, "", "", "Site letters" }, new object[] { null, "", "", "" } })
            {
                DataSet oUpdate = TaskInput(oWBS, TaskOperations.Update, iFirstTaskId);
                if (aoChange[0] != null)
                {
                    oUpdate.Tables["DETACH_CORRESPONDENCE"].Rows.Add(1, aoChange[0], "Letters");
                }
                oUpdate.Tables["UPDATE_CORRESPONDENCE"].Rows.Add(1, aoChange[1], aoChange[2]);
                oWBS.ManageTask(ref oUpdate, TaskOperations.Update);
                oDetails = null;
                Succeeded(oWBS.GetTaskDetails(new List<CEnumerator.Task.TaskProperties> { CEnumerator.Task.TaskProperties.CorrespondenceDetails }, ref oDetails, iFirstTaskId, 0), oBaton);
                Assert.Equal(new[] { "67461 2 " + aoChange[3] }, oDetails.Tables["CORRESPONDENCE_DETAILS"].Rows.Cast<DataRow>().Select(r => r["CORR_ID"] + " " + r["INT_REV_NO"] + " " + r["GROUP_CAPTION"]));
            }
            Assert.Contains("A required input is missing or was not found.", oBaton.Messages.Select(m => m.ToString()));
            // A detach of a correspondence not on the task that is a reply in a thread takes it out of the thread (CDocument.DeLinkCorrespondence).
            TestSession.Query("INSERT INTO DOC_CORRESPONDENCE_DET (CORR_ID, PARENT_CORR_ID, GROUP_CORR_ID) VALUES (67460, 67461, 67461) RETURNING CORR_ID");
            DataSet oDelink = TaskInput(oWBS, TaskOperations.Update, iFirstTaskId);
            oDelink.Tables["DETACH_CORRESPONDENCE"].Rows.Add(1, 67460, "");
            Succeeded(oWBS.ManageTask(ref oDelink, TaskOperations.Update), oBaton);
            Assert.Null(TestSession.Scalar("SELECT CORR_ID FROM DOC_CORRESPONDENCE_DET WHERE CORR_ID = 67460"));
            // A minute item related to the task is checked against MOM_DETAILS: an unknown one is refused.
            TestSession.Query("INSERT INTO MOM_DETAILS (ITEM_ID, ITEM_HEADER) VALUES (67600, 'Fix the gate') RETURNING ITEM_ID");
            foreach (int iItem in new[] { 67600, 67619 })
            {
                DataSet oUpdate = TaskInput(oWBS, TaskOperations.Update, iFirstTaskId);
                oUpdate.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Add(1, 0, iItem, (int)CEnumerator.Objects.MOM_ITEM, 10, 0);
                oBaton.Messages.Clear();
                oWBS.ManageTask(ref oUpdate, TaskOperations.Update);
                Assert.Equal(iItem == 67619, oBaton.Messages.Any(m => m.ToString() == "The minute item related to the task does not exist."));
            }
            // A related item's weightage and progress are updated (INPUT_TASK_RELATED_ITEMS_UPDATE); a task with no related items is refused.
            int iLinked = RelatedDocument(21505);
            Succeeded(RelateDocument(oWBS, iFirstTaskId, iLinked), oBaton);
            foreach (string sTask in new[] { "Survey", "Design" })
            {
                DataSet oUpdate = TaskInput(oWBS, TaskOperations.Update, TestSession.Scalar("SELECT TASK_ID FROM WBS_DETAILS WHERE WBS_ID = {0}::int AND TASK_NAME = {1}", iWBSId.ToString(), sTask));
                oUpdate.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows.Add(1, iLinked, 0, 3, 40);
                oBaton.Messages.Clear();
                Assert.Equal(sTask == "Survey", oWBS.ManageTask(ref oUpdate, TaskOperations.Update) == ReturnCode.Success);
            }
            Assert.Contains("The task has no related items.", oBaton.Messages.Select(m => m.ToString()));
            Assert.Equal("3/40", TestSession.Scalar("SELECT WEIGHTAGE::int || '/' || PERCENTAGE_PROGRESS::int FROM WBS_OBJECTS WHERE TASK_ID = {0}::int AND OBJECT_ID = {1}::int", iFirstTaskId.ToString(), iLinked.ToString()));
            // Two users in a user group are made resources of the project (ManageResource). They are given to the task's access list with the signed-in
            // user, its project manager, who keeps the task's rights (INPUT_TASK_ACCESS_RESOURCES_CREATE); a login that is no resource of the project and
            // one already on the list are refused; one is taken off (INPUT_TASK_ACCESS_RESOURCES_REMOVE); GetTaskDetails reads the list back.
            string[] asResources = { TestSession.Unique("R24"), TestSession.Unique("R24") };
            TestSession.Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME) VALUES (21520, {0}, {0}), (21521, {1}, {1}) RETURNING USER_ID", asResources);
            TestSession.Query("INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_NAME) VALUES (21520, 'G21520'), (21521, 'G21521') RETURNING GROUP_CODE");
            TestSession.Query("INSERT INTO USERS_IN_GROUP (GROUP_CODE, USER_ID, LOGIN_NAME) SELECT G.GROUP_CODE, U.USER_ID, U.LOGIN_NAME FROM USER_MSTR U JOIN USER_GROUP_MSTR G ON G.GROUP_CODE IN (21520, U.USER_ID) WHERE U.USER_ID IN (21520, 21521) RETURNING USER_ID");
            Succeeded(oProjects.ManageResource(ProjectTests.ResourcesInput(oProjects, Convert.ToInt32(oSystems.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"]), asResources)), oBaton);
            foreach (var oCase in new[] { (new[] { sUser, asResources[0], asResources[1] }, ""), (new[] { "NOBODY21529" }, "A user given to the access list of the task is not a resource of its project."),
                (new[] { sUser }, "A user given to the task is already on it or is given twice.") })
            {
                DataSet oAccess = TaskInput(oWBS, TaskOperations.Update, iFirstTaskId);
                Array.ForEach(oCase.Item1, s => oAccess.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows.Add(1, s));
                oBaton.Messages.Clear();
                Assert.True(oWBS.ManageTask(ref oAccess, TaskOperations.Update) == ReturnCode.Success == (oCase.Item2 == ""), string.Join(" | ", oBaton.Messages));
                Assert.True(oCase.Item2 == "" || oBaton.Messages.Any(m => m.ToString() == oCase.Item2), string.Join(" | ", oBaton.Messages));
            }
            DataSet oTakeOff = TaskInput(oWBS, TaskOperations.Update, iFirstTaskId);
            oTakeOff.Tables["INPUT_TASK_ACCESS_RESOURCES_REMOVE"].Rows.Add(1, asResources[1]);
            Succeeded(oWBS.ManageTask(ref oTakeOff, TaskOperations.Update), oBaton);
            Succeeded(oWBS.GetTaskDetails(new List<CEnumerator.Task.TaskProperties> { CEnumerator.Task.TaskProperties.Resources }, ref oDetails, iFirstTaskId, 0), oBaton);
            Assert.Equal(new[] { sUser, asResources[0] }.OrderBy(s => s), oDetails.Tables["TASK_ACCESS_RESOURCE"].Rows.Cast<DataRow>().Select(r => r["LOGIN_NAME"].ToString()).OrderBy(s => s));
            // ADMIN, not on the list, is refused the task (CSecurity.CheckTaskObjectSecurity).
            CBaton oAdmin = ProjectTests.SignedIn(21504);
            DataSet oOther = TaskUpdate(oWBS, iFirstTaskId, "Survey", "BETA_INTERVAL", 0);
            Assert.NotEqual(ReturnCode.Success, new CWorkBreakdownStructure(ref oAdmin).ManageTask(ref oOther, TaskOperations.Update));
            Assert.Contains("The task is open only to the users on its access list, and you are not one of them.", oAdmin.Messages.Select(m => m.ToString()));
            // The two users are given to the task with their durations (INPUT_TASK_RESOURCES_CREATE, WBS_TASK_RESOURCE_DUR), read back by GetTaskDetails,
            // and GetTaskList gives the budgeted duration they add up to (WBS #1117); the second, in two user groups, has his duration changed (INPUT_TASK_RESOURCES_UPDATE,
            // BIZPRESENTATIONONLYTASK #1039; no #1117 follows); one is removed (INPUT_TASK_RESOURCES_REMOVE), the other left; a login that is no user is refused.
            string Resources(string sTable, params object[] aoRows)
            {
                DataSet oResources = TaskInput(oWBS, TaskOperations.Update, iFirstTaskId);
                Array.ForEach(aoRows, o => oResources.Tables[sTable].Rows.Add(!sTable.EndsWith("REMOVE") ? new[] { 1, o, sTable.EndsWith("UPDATE") ? 6 : o.Equals(asResources[0]) ? 8 : 4 } : new[] { 1, o }));
                oBaton.Messages.Clear();
                Assert.True(oWBS.ManageTask(ref oResources, TaskOperations.Update) == ReturnCode.Success == aoRows.All(o => asResources.Contains(o)), string.Join(" | ", oBaton.Messages));
                Succeeded(oWBS.GetTaskDetails(new List<CEnumerator.Task.TaskProperties> { CEnumerator.Task.TaskProperties.Resources }, ref oDetails, iFirstTaskId, 0), oBaton);
                Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME", "BUDGETED_DURATION" }, false, ref oTasks), oBaton);
                return string.Join("|", oDetails.Tables["TASK_RESOURCE"].Rows.Cast<DataRow>().OrderByDescending(r => r["DURATION"]).Select(r => r["LOGIN_NAME"] + " " + Convert.ToInt32(r["DURATION"]))) + " of " + Convert.ToInt32(oTasks.Tables["TASKS"].Select("TASK_NAME = 'Survey'")[0]["BUDGETED_DURATION"]);
            }
            Assert.Equal(asResources[0] + " 8|" + asResources[1] + " 4 of 12", Resources("INPUT_TASK_RESOURCES_CREATE", asResources[0], asResources[1]));
            Assert.Equal(asResources[0] + " 8|" + asResources[1] + " 6 of 12", Resources("INPUT_TASK_RESOURCES_UPDATE", asResources[1]));
            Assert.Equal(asResources[1] + " 6 of 6", Resources("INPUT_TASK_RESOURCES_REMOVE", asResources[0]));
            Assert.Equal(asResources[1] + " 6 of 6", Resources("INPUT_TASK_RESOURCES_CREATE", "NOBODY21529"));
            Assert.Contains("A resource given to the task is not a user.", oBaton.Messages.Select(m => m.ToString()));
            // A user given with no duration after one given with his gets none of the other's duration (CWorkBreakdownStructure.GetChildTaskList).
            int iDesignId = Convert.ToInt32(TestSession.Scalar("SELECT TASK_ID FROM WBS_DETAILS WHERE WBS_ID = {0}::int AND TASK_NAME = 'Design'", iWBSId.ToString()));
            DataSet oNoDuration = TaskInput(oWBS, TaskOperations.Update, iDesignId);
            oNoDuration.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows.Add(1, asResources[0], 8);
            oNoDuration.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows.Add(1, asResources[1], DBNull.Value);
            Succeeded(oWBS.ManageTask(ref oNoDuration, TaskOperations.Update), oBaton);
            Succeeded(oWBS.GetTaskDetails(new List<CEnumerator.Task.TaskProperties> { CEnumerator.Task.TaskProperties.Resources }, ref oDetails, iDesignId, 0), oBaton);
            Assert.Equal(asResources[0] + " 8|" + asResources[1] + " 0", string.Join("|", oDetails.Tables["TASK_RESOURCE"].Rows.Cast<DataRow>().OrderByDescending(r => r["DURATION"]).Select(r => r["LOGIN_NAME"] + " " + Convert.ToInt32(r["DURATION"]))));
            // ManageTask removes a summary task with its child task, a task with its related items, users and correspondence, and a completed task
            // (RemoveTask): GetTaskList lists Design alone, in first place, and no row names the removed tasks.
            foreach (int iRemove in new[] { iPhaseId, iFirstTaskId, iDoneId })
            {
                DataSet oRemove = TaskInput(oWBS, TaskOperations.Delete, iRemove);
                Succeeded(oWBS.ManageTask(ref oRemove, TaskOperations.Delete), oBaton);
            }
            Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME" }, false, ref oTasks), oBaton);
            Assert.Equal(new[] { "1 Design" }, oTasks.Tables["TASKS"].Rows.Cast<DataRow>().Select(r => r["SLNO"] + " " + r["TASK_NAME"]));
            Assert.Equal(0L, TestSession.Scalar("SELECT (SELECT count(*) FROM WBS_OBJECTS WHERE TASK_ID = {0}::int) + (SELECT count(*) FROM WBS_TASK_USERS WHERE TASK_ID = {0}::int) + (SELECT count(*) FROM TASK_CORRESPONDENCE WHERE TASK_ID = {0}::int)", iFirstTaskId.ToString()));
        }

        /// <summary>
        /// Two created tasks are completed by CompleteTask and GetTaskList reads them back at 100 percent; a task id of 0 is refused.
        /// Cure, linked finish to finish after Pour, is completed first: its link keeps the warning that Pour had not finished (BIZLOGIC_WBS #7).
        /// </summary>
        [Fact]
        public void CreatedTaskIsCompletedAndReadBackAtFullProgress()
        {
            CBaton oBaton = SignedInAs(39500, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 39501, 39500, "CMP");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Assert.True(CreateTask(oWBS, iWBSId, "Pour", 39500 + 10, out int iTaskId) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Succeeded(CreateTask(oWBS, iWBSId, "Cure", 39500 + 10, out int iCureId, (oRow, oInput) => oInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows.Add(1, iTaskId, "FF", "0d")), oBaton);
            foreach (int iTask in new[] { 0, iCureId, iTaskId })
            {
                Assert.True(oWBS.CompleteTask(CompleteTaskInput(oWBS, iTask)) == (iTask == 0 ? ReturnCode.Failure : ReturnCode.Success), string.Join(" | ", oBaton.Messages));
            }
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("The task id is required"));
            Assert.StartsWith("Started or completed by " + sUser + " on ", TestSession.Scalar("SELECT WARNING FROM TASK_LINKED_WBS_DTL WHERE TASK_ID = {0}::int", iCureId.ToString()).ToString());
            DataSet oTasks = null;
            Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME", "PERCENT_COMPLETED" }, false, ref oTasks), oBaton);
            Assert.Equal("Pour 100|Cure 100", string.Join("|", oTasks.Tables["TASKS"].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["SLNO"])).Select(r => r["TASK_NAME"] + " " + Convert.ToInt32(r["PERCENT_COMPLETED"]))));
            // A summary task (its progress comes from its child tasks) and a document task with no document linked are not completed.
            foreach (string sFlag in new[] { "IS_SUMMARY", "IS_DOCUMENTTASK" })
            {
                Succeeded(CreateTask(oWBS, iWBSId, sFlag, 39500 + 10, out int iOtherId, (oRow, oInput) => { oRow[sFlag] = 1; oRow["WBS_CODE"] = sFlag == "IS_SUMMARY" ? sFlag : null; }), oBaton);
                Assert.Equal(ReturnCode.Failure, oWBS.CompleteTask(CompleteTaskInput(oWBS, iOtherId)));
                Assert.Equal(sFlag == "IS_SUMMARY" ? "A summary task whose actuals are not edited by hand takes its progress from its child tasks, so it cannot be completed by itself."
                    : "No document is linked to the document task, so it cannot be completed.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());
                if (sFlag == "IS_SUMMARY")
                {
                    // With its actuals edited by hand it is completed, and its child task not yet started is started (WBSDetails #2).
                    Succeeded(CreateTask(oWBS, iWBSId, "Child", 39500 + 10, out int iChildId, (oRow, oInput) => oRow["PARENT_ID"] = iOtherId), oBaton);
                    TestSession.Query("UPDATE WBS_DETAILS SET EDIT_ACTUAL = 1 WHERE TASK_ID = {0}::int RETURNING TASK_ID", iOtherId.ToString());
                    Succeeded(oWBS.CompleteTask(CompleteTaskInput(oWBS, iOtherId)), oBaton);
                    Assert.Equal((int)CEnumerator.Task.Status.InProgress, Convert.ToInt32(TestSession.Scalar("SELECT STATUS FROM WBS_DETAILS WHERE TASK_ID = {0}::int", iChildId.ToString())));
                }
            }
            // An input without NEED_RELEASED_OBJECT is refused by the input check, with its text.
            DataSet oNoFlag = CompleteTaskInput(oWBS, iTaskId);
            oNoFlag.Tables["INPUT_MAIN"].Columns.Remove("NEED_RELEASED_OBJECT");
            Assert.Equal(ReturnCode.Failure, oWBS.CompleteTask(oNoFlag));
            Assert.Equal("Column NEED_RELEASED_OBJECT is missing in input table INPUT_MAIN.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());
        }

        /// <summary>CompleteTask's input for one task.</summary>
        internal static DataSet CompleteTaskInput(CWorkBreakdownStructure oWBS, int iTaskId)
        {
            DataSet oInput = oWBS.GetSchemaCompleteTask();
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["TASK_ID"] = iTaskId;
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
            return oInput;
        }

        /// <summary>
        /// A WBS made by CreateProject on genealogy node iGenoKey for a user who is given the WBS edit right and the task
        /// create and edit rights on a task genealogy node under it (iGenoKey + 10); the administrators sign in with iAdminLoginId and the two ids after it.
        /// </summary>
        internal static int WBSForTasks(CBaton oUser, string sUser, int iAdminLoginId, int iGenoKey, string sPrefix, params CEnumerator.Project.Security[] aeMoreRights)
        {
            int iWBSId = CreateProjectWithWBS(oUser, sUser, iAdminLoginId, iGenoKey, TestSession.Unique(sPrefix), aeMoreRights);
            GrantWBSRights(iAdminLoginId + 1, sUser, CEnumerator.Masters.Security.Edit);
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, PARENT_GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES ({0}::int, {1}::int, {2}::int, 2, {3}, 'Tasks', {3}) ON CONFLICT DO NOTHING RETURNING GENO_KEY",
                (iGenoKey + 10).ToString(), iGenoKey.ToString(), ((int)CEnumerator.Objects.TASK).ToString(), "T" + (iGenoKey + 10));
            TestSession.Query("INSERT INTO DP_LEVEL_TASK (GENO_KEY) VALUES ({0}::int) ON CONFLICT DO NOTHING RETURNING GENO_KEY", (iGenoKey + 10).ToString());
            GrantTaskRights(iAdminLoginId + 2, iGenoKey + 10, sUser, CEnumerator.Task.Security.Create, CEnumerator.Task.Security.Edit);
            return iWBSId;
        }

        /// <summary>A task created by ManageTask in a WBS on a task genealogy node, as the host sends it; oMore sets more of its input.</summary>
        /// <summary>
        /// A task of the order's WBS, made through ManageTask in a task folder of its own once ADMIN has the WBS Edit right and
        /// the task folder's Create and Edit rights (the parent task that defects name).
        /// </summary>
        internal static int TaskOfTheOrder(CBaton oBaton, int iOrderId, int iWBSLogin, int iTaskLogin, int iNode, string sName)
        {
            GrantWBSRights(iWBSLogin, "ADMIN", CEnumerator.Masters.Security.Edit);
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES ({1}::int, {0}::int, 1, {2}, 'Tasks', {1}) ON CONFLICT DO NOTHING RETURNING GENO_KEY", ((int)CEnumerator.Objects.TASK).ToString(), iNode.ToString(), "T" + iNode);
            TestSession.Query("INSERT INTO DP_LEVEL_TASK (GENO_KEY) VALUES ({0}::int) ON CONFLICT DO NOTHING RETURNING GENO_KEY", iNode.ToString());
            GrantTaskRights(iTaskLogin, iNode, "ADMIN", CEnumerator.Task.Security.Create, CEnumerator.Task.Security.Edit);
            int iWBSId = Convert.ToInt32(TestSession.Scalar("SELECT WBS_ID FROM WBS_HEADER WHERE ORDER_ID = {0}::int", iOrderId.ToString()));
            Assert.True(CreateTask(new CWorkBreakdownStructure(ref oBaton), iWBSId, sName, iNode, out int iTaskId) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            return iTaskId;
        }

        internal static ReturnCode CreateTask(CWorkBreakdownStructure oWBS, int iWBSId, string sName, int iGenoKey, out int iTaskId, Action<DataRow, DataSet> oMore = null)
        {
            DataSet oInput = null;
            oWBS.GetInputSchemaManageTask(TaskOperations.Create, ref oInput);
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["WBS_ID"] = iWBSId;
            oRow["TASK_NAME"] = sName;
            oRow["TASK_REVNO"] = 0;
            oRow["GENO_KEY"] = iGenoKey;
            oRow["IS_DOCUMENTTASK"] = 0;
            oMore?.Invoke(oRow, oInput);
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
            ReturnCode eCreate = oWBS.ManageTask(ref oInput, TaskOperations.Create);
            iTaskId = oInput.Tables["INPUT_MAIN"].Columns.Contains("TASK_ID") ? Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"]) : 0;
            return eCreate;
        }

        /// <summary>A task created by ManageTask with its plan dates and duration, after the predecessor iPreTaskId when it is positive (INPUT_TASK_LINKED_WBS_CREATE, finish to start); oMore sets more of its fields.</summary>
        internal static int CreateScheduledTask(CWorkBreakdownStructure oWBS, CBaton oBaton, int iWBSId, string sName, int iGenoKey, int iPreTaskId, Action<DataRow> oMore = null)
        {
            Succeeded(CreateTask(oWBS, iWBSId, sName, iGenoKey, out int iTaskId, (oRow, oInput) =>
            {
                oRow["PLAN_START_DATE"] = new DateTime(2026, 3, 2);
                oRow["PLAN_FINISH_DATE"] = new DateTime(2026, 3, 6);
                oRow["BUDGETED_DURATION"] = 5;
                oMore?.Invoke(oRow);
                if (iPreTaskId > 0)
                {
                    oInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows.Add(1, iPreTaskId, 1, "0d");
                }
            }), oBaton);
            return iTaskId;
        }

        /// <summary>
        /// Two tasks, the second linked after the first, are scheduled. ManageAutoSchedule moves the second to start on
        /// 9 March: 5 days on it finishes on 14 March, and its predecessor comes back with it unchanged. ManageAutoScheduleMode
        /// turns auto-scheduling off for the first task and ManageConstraints sets its start constraint, then the finish
        /// constraints of the whole WBS, read back by GetTaskList; GetSmartScheduledTaskList gives the link. A constraint with
        /// neither date chosen, a task id of 0 and a schedule of no task are refused. ManageTask's update removes the link of the second, once scheduled.
        /// </summary>
        [Fact]
        public void LinkedTasksAreScheduledAndConstrained()
        {
            CBaton oBaton = SignedInAs(44100, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 44101, 44100, "SCH");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            int iDig = CreateScheduledTask(oWBS, oBaton, iWBSId, "Dig", 44110, 0);
            int iPour = CreateScheduledTask(oWBS, oBaton, iWBSId, "Pour", 44110, iDig);

            DataSet oSchedule = null;
            Succeeded(oWBS.ManageAutoSchedule(iPour, 0, "2026-03-09", "", ref oSchedule), oBaton);
            Assert.Equal(new[] { iDig + " " + iDig + "  ", iPour + " " + iDig + " 5 2026-03-09 2026-03-14" }, oSchedule.Tables[0].Rows.Cast<DataRow>().Select(r =>
                r["TASK_ID"] + " " + r["PRE_TASK_ID"] + " " + r["NEW_BUDGETED_DURATION"] + " " + (r["NEW_PLAN_START_DATE"] is DateTime dStart ? dStart.ToString("yyyy-MM-dd") : "") + (r["NEW_PLAN_FINISH_DATE"] is DateTime dFinish ? " " + dFinish.ToString("yyyy-MM-dd") : "")));
            Assert.NotEqual(ReturnCode.Success, oWBS.ManageAutoSchedule(0, 0, "2026-03-09", "", ref oSchedule));
            Assert.Equal("A task to schedule is required.", oBaton.Messages.Cast<object>().Last().ToString());

            Succeeded(oWBS.ManageAutoScheduleMode(iDig, 0), oBaton);
            Assert.Equal(ReturnCode.Failure, oWBS.ManageAutoScheduleMode(0, 1));
            // Pour is still scheduled automatically: its plan dates are not changed by hand unless it is checked in for schedule editing.
            DataSet oByHand = TaskUpdate(oWBS, iPour, "Pour", "PLAN_START_DATE", new DateTime(2026, 3, 16));
            Assert.NotEqual(ReturnCode.Success, oWBS.ManageTask(ref oByHand, TaskOperations.Update));
            Assert.Contains("The task is scheduled automatically: the plan dates cannot be changed by hand unless the task is checked in for schedule editing.", oBaton.Messages.Select(m => m.ToString()));

            DataSet oConstraint = oWBS.GetSchemaManageConstraints();
            oConstraint.Tables["INPUT_MAIN"].Rows.Add(1, iWBSId, iDig, 0, 1, 0);
            Succeeded(oWBS.ManageConstraints(oConstraint), oBaton);
            oConstraint.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] = 0;
            oConstraint.Tables["INPUT_MAIN"].Rows[0]["IS_FORECAST_START_CONSTRAINT"] = 0;
            oConstraint.Tables["INPUT_MAIN"].Rows[0]["IS_FORECAST_FINISH_CONSTRAINT"] = 1;
            Succeeded(oWBS.ManageConstraints(oConstraint), oBaton);
            oConstraint.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] = iPour;
            oConstraint.Tables["INPUT_MAIN"].Rows[0]["IS_FORECAST_FINISH_CONSTRAINT"] = 0;
            Assert.NotEqual(ReturnCode.Success, oWBS.ManageConstraints(oConstraint));
            Assert.Contains("A constraint to set needs the forecast start or the forecast finish chosen.", oBaton.Messages.Select(m => m.ToString()));
            // A constraint that names neither a task nor a WBS is refused.
            oConstraint.Tables["INPUT_MAIN"].Rows[0].ItemArray = new object[] { 1, DBNull.Value, DBNull.Value, 0, 1, 0 };
            Assert.NotEqual(ReturnCode.Success, oWBS.ManageConstraints(oConstraint));
            Assert.Contains("Give the task or the work breakdown structure of each constraint.", oBaton.Messages.Select(m => m.ToString()));

            DataSet oTasks = null;
            Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME", "AUTO_SCHEDULE_ENABLED", "CONSTRAINT_START", "CONSTRAINT_FINISH" }, false, ref oTasks), oBaton);
            Assert.Equal(new[] { "Dig 0 2026-03-02 2026-03-06", "Pour 1  2026-03-06" }, oTasks.Tables["TASKS"].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["SLNO"])).Select(r =>
                r["TASK_NAME"] + " " + r["AUTO_SCHEDULE_ENABLED"] + " " + (r["CONSTRAINT_START"] is DateTime dStart ? dStart.ToString("yyyy-MM-dd") : "") + " " + (r["CONSTRAINT_FINISH"] is DateTime dFinish ? dFinish.ToString("yyyy-MM-dd") : "")));

            DataRequest oRequest = new DataRequest();
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "WBS_ID", PROPERTY_VALUE = (long)iWBSId });
            DataResponse oSmart = oWBS.GetSmartScheduledTaskList(oRequest);
            Assert.Equal(new[] { "Dig ", "Pour " + iDig }, oSmart.DataList["TASK_LIST"].Select(r => r.First(f => f.FieldName == "TASK_NAME").Value + " " + r.First(f => f.FieldName == "PREDECESSOR_TASKS").Value));

            // A scheduled task (STATUS 1, as WBSScheduleAndBaseline leaves it) loses its predecessor through ManageTask's update.
            TestSession.Query("UPDATE WBS_DETAILS SET STATUS = 1 WHERE TASK_ID = {0}::int RETURNING TASK_ID", iPour.ToString());
            DataSet oUnlink = TaskInput(oWBS, TaskOperations.Update, iPour);
            oUnlink.Tables["INPUT_TASK_LINKED_WBS_REMOVE"].Rows.Add(1, iDig, 0);
            Succeeded(oWBS.ManageTask(ref oUnlink, TaskOperations.Update), oBaton);
            oSmart = oWBS.GetSmartScheduledTaskList(oRequest);
            Assert.Equal(new[] { "Dig ", "Pour " }, oSmart.DataList["TASK_LIST"].Select(r => r.First(f => f.FieldName == "TASK_NAME").Value + " " + r.First(f => f.FieldName == "PREDECESSOR_TASKS").Value));
            // Its calendar is not changed by hand either (the update's check of the task read no CALENDAR_ID and threw), unless it is
            // checked in for schedule editing (CHECK_IN_REQUIRED 1).
            foreach (int iCheckIn in new[] { 0, 1 })
            {
                DataSet oCalendar = TaskUpdate(oWBS, iPour, "Pour", "CALENDAR_ID", 1);
                oCalendar.Tables["INPUT_MAIN"].Rows[0]["CHECK_IN_REQUIRED"] = iCheckIn;
                oBaton.Messages.Clear();
                Assert.True((oWBS.ManageTask(ref oCalendar, TaskOperations.Update) == ReturnCode.Success) == (iCheckIn == 1), string.Join(" | ", oBaton.Messages));
                Assert.Equal(iCheckIn == 1 ? new string[0] : new[] { "The task is scheduled automatically: the calendar cannot be changed by hand unless the task is checked in for schedule editing." }, oBaton.Messages.Select(m => m.ToString()));
            }
            Assert.Equal(1, Convert.ToInt32(TestSession.Scalar("SELECT CALENDAR_ID FROM WBS_DETAILS WHERE TASK_ID = {0}::int", iPour.ToString())));
            // Checked in, a plan finish after the end of the project is still refused: the check reads the project's dates
            // (WBS #1@CWorkBreakdownStructure.ValidateUpdateTask; WorkBreakdownStructure.IsSummary had a plain task as 1, a summary task's IS_SUMMARY).
            DataSet oLate = TaskUpdate(oWBS, iPour, "Pour", "PLAN_FINISH_DATE", new DateTime(2028, 2, 1));
            oLate.Tables["INPUT_MAIN"].Rows[0]["CHECK_IN_REQUIRED"] = 1;
            Assert.NotEqual(ReturnCode.Success, oWBS.ManageTask(ref oLate, TaskOperations.Update));
            Assert.Contains("The plan finish date of the task is after the end date of the project.", oBaton.Messages.Select(m => m.ToString()));
            // Checked in, its budgeted duration is changed: the outstanding duration and, from its project's man-hour rate, its
            // budgeted cost follow (WBS #4/#135@CWorkBreakdownStructure_UpdateTask).
            TestSession.Query("UPDATE ORDER_MASTER SET MAN_HOUR_RATE = 50 WHERE ORDER_ID = (SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = {0}::int) RETURNING ORDER_ID", iWBSId.ToString());
            DataSet oDuration = TaskUpdate(oWBS, iPour, "Pour", "BUDGETED_DURATION", 6);
            oDuration.Tables["INPUT_MAIN"].Rows[0]["CHECK_IN_REQUIRED"] = 1;
            Succeeded(oWBS.ManageTask(ref oDuration, TaskOperations.Update), oBaton);
            Assert.Equal("6 6 300", TestSession.Scalar("SELECT BUDGETED_DURATION::int || ' ' || OUTSTANDING_DURATION::int || ' ' || BUDGETED_COST::int FROM WBS_DETAILS WHERE TASK_ID = {0}::int", iPour.ToString()));
        }

        /// <summary>A task planned March to May and forecast April to June, of 100 units spread monthly (alpha and beta 2, to the month's end).</summary>
        private static void SpreadOverSpring(DataRow r)
        {
            r["PLAN_START_DATE"] = new DateTime(2026, 3, 1);
            r["PLAN_FINISH_DATE"] = new DateTime(2026, 5, 31);
            r["FORECAST_START_DATE"] = new DateTime(2026, 4, 1);
            r["FORECAST_FINISH_DATE"] = new DateTime(2026, 6, 30);
            r["ALPHA_VALUE"] = 2;
            r["BETA_VALUE"] = 2;
            r["BETA_DISTRIBUTION_TYPE"] = (int)CEnumerator.Task.BetaDistibutionType.ETC;
            r["BETA_INTERVAL"] = (int)CEnumerator.Task.BetaTimeInterval.MONTH;
            r["MONTH_END"] = 1;
            r["BUDGETED_QUANTITY"] = 100;
        }

        /// <summary>
        /// The date rules of scheduling. CalculateScheduleDate counts a duration in days from a start or back from a finish, and takes
        /// the days between two given dates as the duration. CUtility.BetaDistribution refuses an alpha under 1 and a distribution that
        /// starts and ends on one day. PlanDistribution spreads a task's budgeted quantity of 100 over its plan, March to May (alpha = beta = 2,
        /// month ends, cumulative): the share at day x of 91 is 3t² - 2t³ with t = x / 91, so 25.44 by 31 March, 73.09 by 30 April
        /// and all of it by 31 May; a task id of 0 is refused. ForecastDistribution refuses a task with no task rules to spread over. PrevalidateScheduleDates flags an actual finish on a task
        /// that is not completed.
        /// </summary>
        [Fact]
        public void ScheduleDatesAndBetaSpreadFollowTheirRules()
        {
            CBaton oBaton = ProjectTests.SignedIn(44200);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            DataSet oTasks = new DataSet();
            DataTable oTable = oTasks.Tables.Add();
            oTable.Columns.Add("TASK_ID", typeof(int));
            oTable.Columns.Add("BUDGETED_DURATION", typeof(int));
            oTable.Columns.Add("PLAN_START_DATE", typeof(DateTime));
            foreach (string sColumn in new[] { "NEW_PLAN_START_DATE", "NEW_PLAN_FINISH_DATE" })
            {
                oTable.Columns.Add(sColumn, typeof(DateTime));
            }
            oTable.Columns.Add("NEW_BUDGETED_DURATION", typeof(int));
            oTable.Rows.Add(1, 4, new DateTime(2026, 3, 2));
            Succeeded(oWBS.CalculateScheduleDate(1, 0, "", "2026-03-20", ref oTasks, true), oBaton);
            Assert.Equal("2026-03-16 2026-03-20 4", Convert.ToDateTime(oTable.Rows[0]["NEW_PLAN_START_DATE"]).ToString("yyyy-MM-dd") + " " + Convert.ToDateTime(oTable.Rows[0]["NEW_PLAN_FINISH_DATE"]).ToString("yyyy-MM-dd") + " " + oTable.Rows[0]["NEW_BUDGETED_DURATION"]);
            Succeeded(oWBS.CalculateScheduleDate(1, 3, "", "", ref oTasks, true), oBaton);
            Assert.Equal("2026-03-05 3", Convert.ToDateTime(oTable.Rows[0]["NEW_PLAN_FINISH_DATE"]).ToString("yyyy-MM-dd") + " " + oTable.Rows[0]["NEW_BUDGETED_DURATION"]);
            Succeeded(oWBS.CalculateScheduleDate(1, 3, "2026-04-01", "2026-04-11", ref oTasks, true), oBaton);
            Assert.Equal(10, Convert.ToInt32(oTable.Rows[0]["NEW_BUDGETED_DURATION"]));
            // Dates with a time part give a fractional span (7.25 days), counted as whole days.
            Succeeded(oWBS.CalculateScheduleDate(1, 0, "2026-05-01 08:00", "2026-05-08 14:00", ref oTasks, true), oBaton);
            Assert.Equal(7, Convert.ToInt32(oTable.Rows[0]["NEW_BUDGETED_DURATION"]));

            CUtility oUtility = new CUtility(ref oBaton);
            DataTable oSpread = null;
            Assert.NotEqual(ReturnCode.Success, oUtility.BetaDistribution(0.5, 2, new DateTime(2026, 3, 1), new DateTime(2026, 5, 31), CEnumerator.Task.BetaDistibutionType.INCREMENTAL, CEnumerator.Task.BetaTimeInterval.MONTH,
                CEnumerator.Task.BetaDistributionCriteria.MONTH_END, -1, new DateTime(2026, 3, 1), 100m, 0m, ref oSpread));
            Assert.NotEqual(ReturnCode.Success, oUtility.BetaDistribution(2, 2, new DateTime(2026, 3, 1, 8, 0, 0), new DateTime(2026, 3, 1, 17, 0, 0), CEnumerator.Task.BetaDistibutionType.INCREMENTAL, CEnumerator.Task.BetaTimeInterval.MONTH,
                CEnumerator.Task.BetaDistributionCriteria.MONTH_END, -1, new DateTime(2026, 3, 1), 100m, 0m, ref oSpread));
            Assert.Equal(new[] { "The input is missing or invalid.", "The distribution needs a finish date later than its start date." }, oBaton.Messages.Select(m => m.ToString()).Skip(oBaton.Messages.Count - 2));

            CBaton oPlanner = SignedInAs(44201, out string sUser);
            int iWBSId = WBSForTasks(oPlanner, sUser, 44202, 44201, "PRV");
            CWorkBreakdownStructure oPlan = new CWorkBreakdownStructure(ref oPlanner);
            int iTaskId = CreateScheduledTask(oPlan, oPlanner, iWBSId, "Cure", 44211, 0, SpreadOverSpring);
            DataSet oForecast = oPlan.GetSchemaManageBetaDistribution();
            Assert.NotEqual(ReturnCode.Success, oPlan.ForecastDistribution(iTaskId, ref oForecast));
            Assert.Equal("The task has no task rules to spread its forecast over.", oPlanner.Messages[oPlanner.Messages.Count - 1].ToString());
            foreach (int iTask in new[] { 0, iTaskId })
            {
                DataSet oDistribution = oPlan.GetSchemaManageBetaDistribution();
                Assert.True((oPlan.PlanDistribution(iTask, ref oDistribution) == ReturnCode.Success) == (iTask > 0), string.Join(" | ", oPlanner.Messages));
                Assert.Equal(iTask > 0 ? new[] { "1 2026-03-31 25.44", "2 2026-04-30 73.09", "3 2026-05-31 100.00" } : new string[0], oDistribution.Tables["INPUT_BETA_DISTRIBUTION_DTL"].Rows.Cast<DataRow>()
                    .Select(r => r["SL_NO"] + " " + Convert.ToDateTime(r["DATE"]).ToString("yyyy-MM-dd") + " " + Convert.ToDecimal(r["VALUE"]).ToString("0.00")));
            }
            Assert.Contains("The task to distribute is required.", oPlanner.Messages.Select(m => m.ToString()));
            // Made weekly (BETA_INTERVAL 0, on Mondays, a distribution date in the plan before the forecast) and of user-input progress,
            // BetaDistributeTask's plan check passes it and it gets a rule a week, Week 1 to Week 14 on the Monday past 31 May.
            TestSession.Query("UPDATE WBS_DETAILS SET BETA_INTERVAL = 0, MONTH_END = NULL, WEEK = 1, DISTRIBUTION_DATE = '2026-03-15', PROGRESS_VALUE_TYPE = 3 WHERE TASK_ID = {0}::int RETURNING TASK_ID", iTaskId.ToString());
            // As a summary task it is refused a spread when planned automatically (PLANNING_MODE 0) and checked on when planned by hand (1):
            // WorkBreakdownStructurePlanMode.AutomaticMode was 1, the mode planned by hand.
            foreach (int iMode in new[] { 0, 1, -1 })
            {
                TestSession.Query("UPDATE WBS_DETAILS SET IS_SUMMARY = CASE WHEN {1}::int < 0 THEN 0 ELSE 1 END, PLANNING_MODE = nullif({1}::int, -1) WHERE TASK_ID = {0}::int RETURNING TASK_ID", iTaskId.ToString(), iMode.ToString());
                Assert.True((oPlan.ValidateBetaDistribution(iTaskId, (int)CEnumerator.Project.Distribution.Plan) == ReturnCode.Success) == (iMode != 0), string.Join(" | ", oPlanner.Messages));
            }
            DataSet oBeta = new DataSet();
            oBeta.Tables.Add("INPUT_MAIN").Columns.Add("TASK_ID", typeof(int));
            oBeta.Tables["INPUT_MAIN"].Columns.Add("PROCESS_ID", typeof(int));
            oBeta.Tables["INPUT_MAIN"].Rows.Add(iTaskId, 1);
            Assert.True(oPlan.BetaDistributeTask(oBeta, CEnumerator.Project.Distribution.Plan, false) == ReturnCode.Success, string.Join(" | ", oBeta.Tables["PROCESS_DETAILS"].Rows.Cast<DataRow>().Select(r => r["MESSAGE"])));
            Assert.Equal("Week 14 2026-06-01 100.00", TestSession.Scalar("SELECT RULE_DESCRIPTION || ' ' || to_char(PLAN_FINISH_DATE, 'YYYY-MM-DD') || ' ' || to_char(COMPLETION_PERCENTAGE, 'FM990.00') FROM WBS_TASK_RULES WHERE TASK_ID::text = {0} ORDER BY SL_NO DESC LIMIT 1", iTaskId.ToString()));
            // A task with no plan dates is refused its plan spread (ValidatePlanDistribution).
            Succeeded(CreateTask(oPlan, iWBSId, "Bare", 44211, out int iBareTaskId), oPlanner);
            DataSet oBareSpread = oPlan.GetSchemaManageBetaDistribution();
            int iBareMessages = oPlanner.Messages.Count;
            Assert.NotEqual(ReturnCode.Success, oPlan.PlanDistribution(iBareTaskId, ref oBareSpread));
            Assert.Equal(new[] { "The task needs its plan start and finish dates for a plan distribution." }, oPlanner.Messages.Cast<object>().Skip(iBareMessages).Select(m => m.ToString()));

            DataSet oCheck = new DataSet();
            DataTable oMain = oCheck.Tables.Add("INPUT_MAIN");
            foreach (string sColumn in new[] { "PROCESS_ID", "TASK_ID", "PARENT_ID", "VALIDATE_IF_CHANGED" })
            {
                oMain.Columns.Add(sColumn, typeof(int));
            }
            foreach (string sColumn in new[] { "PLAN_START_DATE", "PLAN_FINISH_DATE", "FORECAST_START_DATE", "FORECAST_FINISH_DATE", "ACT_START_DATE", "ACT_FINISH_DATE" })
            {
                oMain.Columns.Add(sColumn, typeof(DateTime));
            }
            oMain.Rows.Add(1, iTaskId, DBNull.Value, 0, new DateTime(2026, 3, 1), new DateTime(2026, 5, 31), DBNull.Value, DBNull.Value, DBNull.Value, new DateTime(2026, 5, 31));
            DataRow oViolations = oPlan.PrevalidateScheduleDates(oCheck).Tables["TASK_DETAILS"].Rows[0];
            Assert.Equal("0 0 1", oViolations["PLAN_START_VIOLATED"] + " " + oViolations["ACT_FINISH_VIOLATED"] + " " + oViolations["TASK_STATUS_VIOLATED"]);
        }

        /// <summary>
        /// The plan spread of a task whose progress its user enters (PlanDistribution, then PlanDistribution kept with that spread) becomes
        /// its task rules Month 1-3 at 25.44, 73.09 and 100 percent through the task update and its progress roll-up (CalculatePercentageProgress: no rule
        /// achieved yet, so 0 percent and a balance of all 100);
        /// ForecastDistribution then spreads the forecast quantity of 100 over the forecast period, April to June (24.46 by 30 April, 74.07 by 31 May);
        /// kept (ForecastDistribution(DataSet)), that forecast lands on the rules not before its start (Month 2 and 3) and a new rule Month 4 for 30 June,
        /// Month 1 losing its forecast (a task that does not exist is refused); GetPlannedProgressAsOn on 1 May then has the forecast as far as the plan (73 percent).
        /// </summary>
        [Fact]
        public void KeptPlanSpreadBecomesTaskRulesThatTheForecastSpreadsOver()
        {
            CBaton oPlanner = SignedInAs(65670, out string sUser);
            int iWBSId = WBSForTasks(oPlanner, sUser, 65671, 65670, "KPS");
            CWorkBreakdownStructure oPlan = new CWorkBreakdownStructure(ref oPlanner);
            int iTaskId = CreateScheduledTask(oPlan, oPlanner, iWBSId, "Lay", 65680, 0, r =>
            {
                SpreadOverSpring(r);
                r["FORECAST_QUANTITY"] = 100;
                r["PROGRESS_VALUE_TYPE"] = (int)CEnumerator.ProgressValueType.UserInput;
            });
            DataSet oDistribution = oPlan.GetSchemaManageBetaDistribution();
            Succeeded(oPlan.PlanDistribution(iTaskId, ref oDistribution), oPlanner);
            oPlanner.Messages.Clear();
            Assert.True(oPlan.PlanDistribution(ref oDistribution) == ReturnCode.Success, string.Join(" | ", oPlanner.Messages));
            Assert.Equal("Month 1 2026-03-31 25.44|Month 2 2026-04-30 73.09|Month 3 2026-05-31 100.00", TestSession.Scalar("SELECT string_agg(RULE_DESCRIPTION || ' ' || to_char(PLAN_FINISH_DATE, 'YYYY-MM-DD') || ' ' || to_char(COMPLETION_PERCENTAGE, 'FM990.00'), '|' ORDER BY SL_NO) FROM WBS_TASK_RULES WHERE TASK_ID::text = {0}", iTaskId.ToString()));
            Assert.Equal("0.0000 100.0000", TestSession.Scalar("SELECT D.PERCENT_COMPLETED || ' ' || B.BALANCE FROM WBS_DETAILS D JOIN WBS_TASK_BALANCE B ON B.TASK_ID = D.TASK_ID AND B.IS_MANUAL = 0 WHERE D.TASK_ID::text = {0}", iTaskId.ToString()));
            DataSet oForecast = oPlan.GetSchemaManageBetaDistribution();
            oPlanner.Messages.Clear();
            Assert.True(oPlan.ForecastDistribution(iTaskId, ref oForecast) == ReturnCode.Success, string.Join(" | ", oPlanner.Messages));
            Assert.Equal("1 2026-04-30 24.46|2 2026-05-31 74.07|3 2026-06-30 100.00", string.Join("|", oForecast.Tables["INPUT_BETA_DISTRIBUTION_DTL"].Rows.Cast<DataRow>().Select(r => r["SL_NO"] + " " + Convert.ToDateTime(r["DATE"]).ToString("yyyy-MM-dd") + " " + Convert.ToDecimal(r["VALUE"]).ToString("0.00"))));
            oPlanner.Messages.Clear();
            Assert.True(oPlan.ForecastDistribution(ref oForecast) == ReturnCode.Success, string.Join(" | ", oPlanner.Messages));
            Assert.Equal("Month 1 2026-03-31 -|Month 2 2026-04-30 2026-04-30 24.46|Month 3 2026-05-31 2026-05-31 74.07|Month 4 - 2026-06-30 100.00", TestSession.Scalar("SELECT string_agg(RULE_DESCRIPTION || ' ' || coalesce(to_char(PLAN_FINISH_DATE, 'YYYY-MM-DD'), '-') || ' ' || coalesce(to_char(FORECAST_FINISH_DATE, 'YYYY-MM-DD') || ' ' || to_char(FORECASTED_VALUE, 'FM990.00'), '-'), '|' ORDER BY SL_NO) FROM WBS_TASK_RULES WHERE TASK_ID::text = {0}", iTaskId.ToString()));
            oForecast.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] = 0;
            Assert.NotEqual(ReturnCode.Success, oPlan.ForecastDistribution(ref oForecast));
            Assert.Equal("The task does not exist.", oPlanner.Messages[oPlanner.Messages.Count - 1].ToString());
            DataSet oProgress = null;
            Assert.Equal(ReturnCode.NoError, oPlan.GetPlannedProgressAsOn(iTaskId, new DateTime(2026, 5, 1), ref oProgress));
            Assert.Equal("73 73", Convert.ToDecimal(oProgress.Tables[0].Rows[0]["PLANNED_PROGRESS"]).ToString("0") + " " + Convert.ToDecimal(oProgress.Tables[0].Rows[0]["FORECAST_PROGRESS"]).ToString("0"));
            // A rule removed through the task update reads the task's revision and stops at BizLogic #30033 (RemoveTaskRule), which the update names (WBS 599).
            DataSet oRemove = TaskUpdate(oPlan, iTaskId, "Lay", "REMARKS", "Month 1 out");
            DataRow oOut = oRemove.Tables["INPUT_RULE_REMOVE"].NewRow();
            oOut["PROCESS_ID"] = 1;
            oOut["RULE_ID"] = Convert.ToInt32(TestSession.Scalar("SELECT RULE_ID FROM WBS_TASK_RULES WHERE TASK_ID = {0}::int AND RULE_DESCRIPTION = 'Month 1'", iTaskId.ToString()));
            oRemove.Tables["INPUT_RULE_REMOVE"].Rows.Add(oOut);
            oPlanner.Messages.Clear();
            oPlan.ManageTask(ref oRemove, TaskOperations.Update);
            Assert.Contains("no query 30033", string.Join(" | ", oPlanner.Messages));
            Assert.Contains("The task was saved, but not all of its changes were made: The rules could not be removed from the task.", string.Join(" | ", oPlanner.Messages));
        }

        /// <summary>
        /// UpdateCriticalPath on two tasks, the second linked finish to start after the first with a day's lag. The forward
        /// pass gives Pour its early start the day after Dig's early finish; the backward pass counts back from the latest forecast
        /// finish (12 March), so each task has late dates two days after its early ones and a total float of 2, read back by
        /// GetSmartScheduledTaskList. A WBS locked for editing is refused.
        /// </summary>
        [Fact]
        public void CriticalPathOfLinkedTasksIsReadBack()
        {
            CBaton oBaton = SignedInAs(62700, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 62701, 62700, "CRP");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            int iDig = CreateScheduledTask(oWBS, oBaton, iWBSId, "Dig", 62710, 0, r =>
            {
                r["FORECAST_START_DATE"] = new DateTime(2026, 3, 2);
                r["FORECAST_FINISH_DATE"] = new DateTime(2026, 3, 6, 17, 0, 0);
            });
            Succeeded(CreateTask(oWBS, iWBSId, "Pour", 62710, out int iPour, (oRow, oInput) =>
            {
                oRow["BUDGETED_DURATION"] = 3;
                oRow["FORECAST_START_DATE"] = new DateTime(2026, 3, 8);
                oRow["FORECAST_FINISH_DATE"] = new DateTime(2026, 3, 12, 17, 0, 0);
                oInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows.Add(1, iDig, "FS", "1d");
            }), oBaton);
            Wrench_DataContract.WorkBreakdownStructure.RescheduleTaskDetails oRequest = new Wrench_DataContract.WorkBreakdownStructure.RescheduleTaskDetails { WBSId = iWBSId };
            Succeeded(oWBS.UpdateCriticalPath(oRequest), oBaton);

            DataRequest oRead = new DataRequest();
            oRead.objectProperties.Add(new ObjectProperty { PROPERTY = "WBS_ID", PROPERTY_VALUE = (long)iWBSId });
            Func<List<BaseDataType>, string, string> Date = (r, f) => r.First(x => x.FieldName == f).Value is DateTime d ? d.ToString("MM-dd HH") : "";
            Assert.Equal(new[] { "Dig 03-02 00 03-06 17 03-04 08 03-08 17 2", "Pour 03-08 08 03-10 17 03-10 08 03-12 17 2" }, oWBS.GetSmartScheduledTaskList(oRead).DataList["TASK_LIST"].Select(r =>
                r.First(f => f.FieldName == "TASK_NAME").Value + " " + Date(r, "EARLY_START_DATE") + " " + Date(r, "EARLY_FINISH_DATE") + " " + Date(r, "LATE_START_DATE") + " " + Date(r, "LATE_FINISH_DATE") + " " + Convert.ToInt32(r.First(f => f.FieldName == "TOTAL_FLOAT").Value)));

            Wrench_DataContract.WorkBreakdownStructure.WBS oLock = new Wrench_DataContract.WorkBreakdownStructure.WBS { PROCESS_ID = 1, wbsHeader = new Wrench_DataContract.WorkBreakdownStructure.WBSHeader { WBS_ID = iWBSId, IS_LOCKED = 1 } };
            Succeeded(oWBS.LockUnlockWBS(oLock), oBaton);
            Assert.NotEqual(ReturnCode.Success, oWBS.UpdateCriticalPath(oRequest));
            Assert.Equal("The work breakdown structure is locked by Planner 62700: its schedule cannot be updated now.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());
            // The refused run leaves the lock it did not take in place.
            Assert.Equal("1", TestSession.Scalar("SELECT IS_LOCKED FROM WBS_HEADER WHERE WBS_ID = {0}::int", iWBSId.ToString()).ToString());
        }

        /// <summary>
        /// RescheduleUnCompletedTasks reads the lock of the WBS (BIZLOGIC #30009) and refuses a WBS locked for editing;
        /// on an unlocked one the user's WBS edit right (AccessWBS) lets it lock the WBS, work out each task's remaining duration
        /// (BIZLOGIC #9) and reschedule the two uncompleted tasks from the given date, leaving the WBS unlocked.
        /// </summary>
        [Fact]
        public void UncompletedTasksAreRescheduledUnlessTheWBSIsLocked()
        {
            CBaton oBaton = SignedInAs(62720, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 62721, 62720, "RSC");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            int iTaskId = CreateScheduledTask(oWBS, oBaton, iWBSId, "Pour", 62730, 0);
            CreateScheduledTask(oWBS, oBaton, iWBSId, "Cure", 62730, 0);
            Wrench_DataContract.WorkBreakdownStructure.RescheduleTaskDetails oRequest = new Wrench_DataContract.WorkBreakdownStructure.RescheduleTaskDetails { WBSId = iWBSId, RescheduleZeroTasks = true, UncompletedTaskDate = new DateTime(2026, 3, 16) };
            Wrench_DataContract.WorkBreakdownStructure.WBS oLock = new Wrench_DataContract.WorkBreakdownStructure.WBS { PROCESS_ID = 1, wbsHeader = new Wrench_DataContract.WorkBreakdownStructure.WBSHeader { WBS_ID = iWBSId, IS_LOCKED = 1 } };
            Succeeded(oWBS.LockUnlockWBS(oLock), oBaton);
            Assert.NotEqual(ReturnCode.Success, oWBS.RescheduleUnCompletedTasks(oRequest));
            Assert.Equal("The work breakdown structure is locked by Planner 62720: its tasks cannot be rescheduled now.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());
            Assert.Equal("1", TestSession.Scalar("SELECT IS_LOCKED FROM WBS_HEADER WHERE WBS_ID = {0}::int", iWBSId.ToString()).ToString());
            oLock.wbsHeader.IS_LOCKED = 0;
            Succeeded(oWBS.LockUnlockWBS(oLock), oBaton);
            oBaton.Messages.Clear();
            Succeeded(oWBS.RescheduleUnCompletedTasks(oRequest), oBaton);
            DataSet oTasks = null;
            Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME", "FORECAST_START_DATE", "FORECAST_FINISH_DATE", "REMAINING_DURATION" }, false, ref oTasks), oBaton);
            // Both tasks, not started, are planned from the reschedule date (BIZLOGIC #30057) over their 5 days and kept (#4, #9, #30010), read back by GetTaskList; the WBS is unlocked again.
            Assert.Equal("Pour 2026-03-16 2026-03-20|Cure 2026-03-16 2026-03-20", string.Join("|", oTasks.Tables["TASKS"].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["SLNO"])).Select(r => r["TASK_NAME"] + " " + Convert.ToDateTime(r["FORECAST_START_DATE"]).ToString("yyyy-MM-dd") + " " + Convert.ToDateTime(r["FORECAST_FINISH_DATE"]).ToString("yyyy-MM-dd"))));
            Assert.Equal("0", TestSession.Scalar("SELECT IS_LOCKED FROM WBS_HEADER WHERE WBS_ID = {0}::int", iWBSId.ToString()).ToString());
        }

        [Fact]
        public void TaskInAWBSThatDoesNotExistIsRefused()
        {
            CBaton oBaton = ProjectTests.SignedIn(9421);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            DataSet oInput = null;
            oWBS.GetInputSchemaManageTask(TaskOperations.Create, ref oInput);
            oInput.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["SKIP_EDIT_SECURITY"] = 1;
            oRow["PROCESS_ID"] = 1;
            oRow["WBS_ID"] = 94219;
            oRow["TASK_NAME"] = "Nowhere";
            oRow["TASK_REVNO"] = 0;
            oRow["GENO_KEY"] = 1;
            oRow["IS_DOCUMENTTASK"] = 0;
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);

            Assert.Equal(ReturnCode.Failure, oWBS.ManageTask(ref oInput, TaskOperations.Create));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("work breakdown structure of the task does not exist"));
            CBaton oReader = new CBaton();
            Assert.Empty(new CDBManager(ref oReader).GetData(new List<SQL> { new SQL { Query = "SELECT TASK_ID FROM WBS_DETAILS WHERE WBS_ID = {0}", Parameter = new List<string> { "94219" } } }, false).Tables[0].Rows);
        }


        /// <summary>
        /// ManageTaskBulk creates two tasks in one call (a third, nameless, is refused with its message in its row); ChangeTaskPosition
        /// moves the second above the first, and a second move up of the first task is refused; CutCopyTask moves it back after the other's block;
        /// BulkImport adds a third task at the end. GetTaskList reads each order back.
        /// </summary>
        [Fact]
        public void TasksCreatedInBulkAreMovedAndReadBack()
        {
            CBaton oBaton = SignedInAs(60200, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 60201, 60200, "BLK");
            GrantWBSRights(60204, sUser, CEnumerator.Masters.Security.VIEW);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Func<string> Order = () =>
            {
                DataSet oTasks = null;
                Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME" }, false, ref oTasks), oBaton);
                return string.Join(" ", oTasks.Tables["TASKS"].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["SLNO"])).Select(r => r["SLNO"] + ":" + r["TASK_NAME"]));
            };

            DataSet oInput = null;
            oWBS.GetInputSchemaManageTask(TaskOperations.Create, ref oInput);
            // An input with no rows is refused with its text (OBA 2@CWorkBreakdownStructure.ManageTaskBulk, which had none).
            Assert.Equal(ReturnCode.Failure, oWBS.ManageTaskBulk(TaskOperations.Create, ref oInput));
            Assert.Equal("The input of the tasks is missing: give INPUT_MAIN rows with their PROCESS_ID.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());
            foreach (string sName in new[] { "Alpha", "Beta", "" })
            {
                DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
                oRow["PROCESS_ID"] = oInput.Tables["INPUT_MAIN"].Rows.Count + 1;
                oRow["WBS_ID"] = iWBSId;
                oRow["TASK_NAME"] = sName;
                oRow["TASK_REVNO"] = 0;
                oRow["GENO_KEY"] = 60210;
                oRow["IS_DOCUMENTTASK"] = 0;
                oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
            }
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Failure, oWBS.ManageTaskBulk(TaskOperations.Create, ref oInput));
            Assert.Equal(new[] { "1 ", "1 ", "-1 Column TASK_NAME of input table INPUT_MAIN has no value in row 1." }, oInput.Tables["INPUT_MAIN"].Rows.Cast<DataRow>().Select(r => r["_PROCESS_STATUS_"] + " " + r["_NUCLEUS_ERROR_MESSAGE_"].ToString().Split('\n')[0].Trim()));
            Assert.Equal("1:Alpha 2:Beta", Order());
            int[] aiTasks = oInput.Tables["INPUT_MAIN"].Rows.Cast<DataRow>().Take(2).Select(r => Convert.ToInt32(r["TASK_ID"])).ToArray();

            DataSet oMove = new DataSet();
            DataTable oMain = oMove.Tables.Add("INPUT_MAIN");
            foreach (string sColumn in new[] { "PROCESS_ID", "TASK_ID", "MOVEUP_DOWN", "CHECK_IN_REQUIRED" })
            {
                oMain.Columns.Add(sColumn, typeof(int));
            }
            oMain.Rows.Add(1, aiTasks[1], 0, 0);
            DataTable oMoved = new DataTable();
            Succeeded(oWBS.ChangeTaskPosition(oMove, ref oMoved), oBaton);
            Assert.Equal("1:Beta 2:Alpha", Order());
            Assert.NotEqual(ReturnCode.Success, oWBS.ChangeTaskPosition(oMove, ref oMoved));
            Assert.Equal("The task is already the first of its level and cannot move up.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());

            Succeeded(oWBS.CutCopyTask(iWBSId, aiTasks[1], aiTasks[0], 1, 0), oBaton);
            Assert.Equal("1:Alpha 2:Beta", Order());
            // ChangeTaskLevel (the WBS object type's Create right, asked for as CanCreate) indents a task only under a summary task.
            GrantWBSRights(69761, sUser, CEnumerator.Masters.Security.Create);
            DataSet oLevel = new DataSet();
            oLevel.Tables.Add("INPUT_MAIN").Columns.AddRange(new[] { "PROCESS_ID", "TASK_ID", "INDENT_OUTDENT", "CHECK_IN_REQUIRED" }.Select(c => new DataColumn(c, typeof(int))).ToArray());
            oLevel.Tables["INPUT_MAIN"].Rows.Add(1, aiTasks[1], CEnumerator.Task.Indent, 0);
            oLevel.Tables.Add(new CTools(ref oBaton).CreateTableProcessDetails());
            Assert.NotEqual(ReturnCode.Success, oWBS.ChangeTaskLevel(oLevel));
            Assert.Equal("The task cannot change its level: The task it would go under is not a summary task.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());
            oLevel.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] = DBNull.Value;
            Assert.NotEqual(ReturnCode.Success, oWBS.ChangeTaskLevel(oLevel));
            Assert.Equal("The input is missing or not valid: it names no task.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());

            DataSet oImport = oWBS.GetSchemaBulkImport();
            DataRow oImported = oImport.Tables["INPUT_MAIN"].NewRow();
            foreach (DataColumn oColumn in oImport.Tables["INPUT_MAIN"].Columns.Cast<DataColumn>().Where(c => !c.AllowDBNull))
            {
                oImported[oColumn] = oColumn.DataType == typeof(string) ? "" : Convert.ChangeType(0, oColumn.DataType);
            }
            oImported["PROCESS_ID"] = 1;
            oImported["TASK_ID"] = -1;
            oImported["WBS_ID"] = iWBSId;
            oImported["TASK_NAME"] = "Gamma";
            oImported["STATUS"] = (int)CEnumerator.Task.Status.Unassigned;
            oImported["GENO_KEY"] = 60210;
            oImport.Tables["INPUT_MAIN"].Rows.Add(oImported);
            Succeeded(oWBS.BulkImport(ref oImport, iWBSId, 0), oBaton);
            Assert.Equal("1:Alpha 2:Beta 3:Gamma", Order());

            // A bulk Modify is ManageTask's Update: it renames the first task.
            DataSet oModify = TaskInput(oWBS, TaskOperations.Modify, aiTasks[0]);
            DataRow oRenamed = oModify.Tables["INPUT_TASK_DETAILS"].NewRow();
            oRenamed["PROCESS_ID"] = 1;
            oRenamed["TASK_NAME"] = "Alef";
            oModify.Tables["INPUT_TASK_DETAILS"].Rows.Add(oRenamed);
            Succeeded(oWBS.ManageTaskBulk(TaskOperations.Modify, ref oModify), oBaton);
            Assert.Equal("1:Alef 2:Beta 3:Gamma", Order());
            // The update stamps the task with its edit time (LAST_EDITED_ON, given in the MMDDYYYY form at second accuracy).
            Assert.InRange(Convert.ToDateTime(TestSession.Scalar("SELECT LAST_EDITED_ON FROM WBS_DETAILS WHERE TASK_ID = {0}::int", aiTasks[0].ToString())), DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(1));
        }

        /// <summary>
        /// GetAdvancedTaskList, by the current week of the project's calendar (PURPOSE 1, PLAN_CONDITION 2), gives the two tasks of the WBS
        /// asked for that are planned in it, with their display names (BIZ_WBS #356), and not the task of another WBS; with the pending tasks
        /// (SHOW_PENDING) a task planned later comes too. A missing request is refused.
        /// </summary>
        [Fact]
        public void AdvancedTaskListGivesTheTasksOfItsWBS()
        {
            CBaton oBaton = SignedInAs(66200, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 66201, 66200, "ADV");
            int iOtherWBSId = WBSForTasks(oBaton, sUser, 66204, 66220, "ADW");
            TestSession.Query("UPDATE ORDER_MASTER SET START_DATE = current_date - 30, END_DATE = current_date + 60 WHERE ORDER_ID IN (SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID IN ({0}::int, {1}::int)) RETURNING ORDER_ID", iWBSId.ToString(), iOtherWBSId.ToString());
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Action<DataRow, DataSet> ThisWeek = (oRow, oInput) => { oRow["PLAN_START_DATE"] = DateTime.Today.AddDays(-1); oRow["PLAN_FINISH_DATE"] = DateTime.Today.AddDays(1); };
            Succeeded(CreateTask(oWBS, iWBSId, "Pour", 66210, out int iPour, ThisWeek), oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Cure", 66210, out int iCure, ThisWeek), oBaton);
            Succeeded(CreateTask(oWBS, iOtherWBSId, "Other", 66230, out int iOther, ThisWeek), oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Seal", 66210, out int iSeal, (oRow, oInput) => { oRow["PLAN_START_DATE"] = DateTime.Today.AddDays(8); oRow["PLAN_FINISH_DATE"] = DateTime.Today.AddDays(9); }), oBaton);
            Func<long, string> List = lPending =>
            {
                DataRequest oRequest = new DataRequest();
                foreach (var oProperty in new[] { ("PURPOSE", 1L), ("PLAN_CONDITION", 2L), ("WBS_ID", iWBSId), ("SHOW_PENDING", lPending) })
                {
                    oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = oProperty.Item1, PROPERTY_VALUE = oProperty.Item2 });
                }
                oBaton.Messages.Clear();
                DataResponse oList = oWBS.GetAdvancedTaskList(oRequest);
                Assert.True(oList != null && oList.DataList.ContainsKey("TASK_LIST") && oBaton.Messages.Count == 0, string.Join(" | ", oBaton.Messages));
                return string.Join(" ", oList.DataList["TASK_LIST"].Select(r => TestSession.Field(r, "TASK_NAME") + ":" + TestSession.Field(r, "WBS_NAME")).OrderBy(s => s));
            };
            Assert.Equal("Cure:Cure Pour:Pour", List(0));
            Assert.Equal("Cure:Cure Pour:Pour Seal:Seal", List(1));

            oBaton.Messages.Clear();
            Assert.Null(oWBS.GetAdvancedTaskList(null));
            Assert.Equal("The input is missing or not valid.", oBaton.Messages[0].ToString());
        }

        /// <summary>
        /// PasteTask copies a task (CUT_COPY 1) with its remarks under a summary task, twice: GetTaskList reads both copies back
        /// under it. A move of the summary task under itself is refused.
        /// </summary>
        [Fact]
        public void TaskCopiedByPasteTaskIsReadBackUnderItsNewParent()
        {
            CBaton oBaton = SignedInAs(65600, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 65601, 65610, "PST");
            GrantWBSRights(65604, sUser, CEnumerator.Masters.Security.VIEW);
            GrantTaskRights(65605, 65620, sUser, CEnumerator.Task.Security.View);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Phase", 65620, out int iPhaseId, (oRow, oInput) => { oRow["IS_SUMMARY"] = 1; oRow["WBS_CODE"] = "PHASE"; }), oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Alpha", 65620, out int iAlphaId, (oRow, oInput) => oRow["REMARKS"] = "Alpha notes"), oBaton);
            Func<int, int, ReturnCode> Paste = (iTaskId, iCutCopy) =>
            {
                DataSet oPaste = oWBS.GetSchemaPasteTask();
                oPaste.Tables["INPUT_MAIN"].Rows.Add(1, iTaskId, iCutCopy, iWBSId, iPhaseId);
                oPaste.Tables["INPUT_PASTE_OPTIONS"].Rows.Add(1, iCutCopy == 0 ? "0" : ((int)CTask.PasteOptions.Remarks).ToString());
                return oWBS.PasteTask(oPaste);
            };
            Succeeded(Paste(iAlphaId, 1), oBaton);
            Succeeded(Paste(iAlphaId, 1), oBaton);
            DataSet oTasks = null;
            Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME", "PARENT_ID", "REMARKS" }, false, ref oTasks), oBaton);
            Assert.Equal("1:Phase<0 2:Alpha<" + iPhaseId + " Alpha notes 3:Alpha<" + iPhaseId + " Alpha notes 4:Alpha<0 Alpha notes",
                string.Join(" ", oTasks.Tables["TASKS"].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["SLNO"])).Select(r => (r["SLNO"] + ":" + r["TASK_NAME"] + "<" + (r["PARENT_ID"] == DBNull.Value ? "0" : r["PARENT_ID"]) + " " + r["REMARKS"]).Trim())));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, Paste(iPhaseId, 0));
            Assert.NotEmpty(oBaton.Messages);
            Assert.NotEqual(ReturnCode.Success, Paste(iAlphaId + 1000, 1));
            Assert.Equal("The task to paste does not exist.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());
        }

        /// <summary>
        /// Tasks created under a summary task (ManageTask with PARENT_ID) go at the end of its block: Pour, under Build, comes
        /// after it, and GetTaskList reads order and parents back. A task under a task that is not a summary is refused.
        /// </summary>
        [Fact]
        public void TasksCreatedUnderASummaryTaskGoAtTheEndOfItsBlock()
        {
            CBaton oBaton = SignedInAs(60210, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 60211, 60220, "LVL");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Dictionary<string, int> oIds = new Dictionary<string, int>();
            foreach (string[] asTask in new[] { new[] { "Project", "" }, new[] { "Design", "Project" }, new[] { "Build", "Project" }, new[] { "Pour", "Build" }, new[] { "Drawing", "Design" } })
            {
                ReturnCode eCreate = CreateTask(oWBS, iWBSId, asTask[0], 60230, out int iTaskId, (oRow, oInput) =>
                {
                    if (asTask[1] != "")
                    {
                        oRow["PARENT_ID"] = oIds[asTask[1]];
                    }
                    oRow["IS_SUMMARY"] = asTask[0] == "Project" || asTask[0] == "Build" ? 1 : 0;
                    oRow["WBS_CODE"] = asTask[0] == "Project" || asTask[0] == "Build" ? asTask[0].ToUpper() : "";
                });
                Assert.True(eCreate == (asTask[1] == "Design" ? ReturnCode.Failure : ReturnCode.Success), string.Join(" | ", oBaton.Messages));
                oIds[asTask[0]] = iTaskId;
            }
            Func<string> Tree = () =>
            {
                DataSet oTasks = null;
                Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME", "PARENT_ID" }, false, ref oTasks), oBaton);
                return string.Join(" ", oTasks.Tables["TASKS"].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["SLNO"])).Select(r => r["SLNO"] + ":" + r["TASK_NAME"] + "<" + oIds.Where(p => p.Value.ToString() == r["PARENT_ID"].ToString()).Select(p => p.Key).FirstOrDefault()));
            };
            Assert.Equal("1:Project< 2:Design<Project 3:Build<Project 4:Pour<Build", Tree());
            Assert.Contains("A task can be added only under a summary task.", oBaton.Messages.Select(m => m.ToString()));
        }

        /// <summary>
        /// A task update moves a task under a summary task (PasteTask); one whose move is refused (a task goes only under a summary
        /// task) keeps the task as it was; PasteTask moves the last task out of a summary task, which becomes a plain task; and one whose new rule is refused
        /// (CreateTaskRule) writes no rule; none answers Success.
        /// </summary>
        [Fact]
        public void TaskUpdateMovesATaskAndARefusedMoveOrRuleIsNotSaved()
        {
            CBaton oBaton = SignedInAs(71900, out string sUser, true);
            int iWBSId = WBSForTasks(oBaton, sUser, 71901, 71910, "SUB");
            GrantWBSRights(71904, sUser, CEnumerator.Masters.Security.VIEW);
            GrantTaskRights(71905, 71920, sUser, CEnumerator.Task.Security.View);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Build", 71920, out int iBuild, (oRow, oInput) =>
            {
                oRow["IS_SUMMARY"] = 1;
                oRow["WBS_CODE"] = "BUILD";
            }), oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Pour", 71920, out int iPour, (oRow, oInput) => oRow["PARENT_ID"] = iBuild), oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Survey", 71920, out int iSurvey), oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Finish", 71920, out int iFinish, (oRow, oInput) =>
            {
                oRow["IS_SUMMARY"] = 1;
                oRow["WBS_CODE"] = "FINISH";
            }), oBaton);

            DataSet oMove = TaskUpdate(oWBS, iPour, "Pour slab", "PARENT_ID", iSurvey);
            Assert.NotEqual(ReturnCode.Success, oWBS.ManageTask(ref oMove, TaskOperations.Update));
            Assert.Equal("Pour " + iBuild, TestSession.Scalar("SELECT TASK_NAME || ' ' || PARENT_ID FROM WBS_DETAILS WHERE TASK_ID = {0}::int", iPour.ToString()));
            Assert.Equal("A task can be added only under a summary task.", oBaton.Messages.Cast<object>().Last().ToString());
            DataSet oMoveUnderBuild = TaskUpdate(oWBS, iSurvey, "Survey", "PARENT_ID", iBuild);
            Succeeded(oWBS.ManageTask(ref oMoveUnderBuild, TaskOperations.Update), oBaton);
            Assert.Equal("Survey " + iBuild, TestSession.Scalar("SELECT TASK_NAME || ' ' || PARENT_ID FROM WBS_DETAILS WHERE TASK_ID = {0}::int", iSurvey.ToString()));
            // A move out of a summary task (PasteTask, CUT_COPY 0) resets the old parent's summary field (TASK #1022), which stays a summary task while Survey is under it;
            // the move of its last task finds no task left under it and resets it to a plain task.
            foreach (int iTask in new[] { iPour, iSurvey })
            {
                DataSet oMoveOut = oWBS.GetSchemaPasteTask();
                oMoveOut.Tables["INPUT_MAIN"].Rows.Add(1, iTask, 0, iWBSId, iFinish);
                oMoveOut.Tables["INPUT_PASTE_OPTIONS"].Rows.Add(1, "0");
                Assert.True(oWBS.PasteTask(oMoveOut) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            }
            Assert.Equal("Pour " + iFinish + ",Survey " + iFinish + " 0", string.Join(",", new[] { iPour, iSurvey }.Select(i => TestSession.Scalar("SELECT TASK_NAME || ' ' || PARENT_ID FROM WBS_DETAILS WHERE TASK_ID = {0}::int", i.ToString()))) + " " + TestSession.Scalar("SELECT IS_SUMMARY FROM WBS_DETAILS WHERE TASK_ID = {0}::int", iBuild.ToString()));

            DataSet oRule = TaskUpdate(oWBS, iBuild, "Build", "REMARKS", "Poured in March");
            DataRow oCreate = oRule.Tables["INPUT_RULE_CREATE"].NewRow();
            oCreate["PROCESS_ID"] = 1;
            oCreate["RULE_TYPE"] = (int)CEnumerator.TaskRuleType.Rule;
            oCreate["SL_NO"] = 1;
            oCreate["RULE_DESCRIPTION"] = "Poured";
            oCreate["COMPLETION_PERCENTAGE"] = 100;
            oRule.Tables["INPUT_RULE_CREATE"].Rows.Add(oCreate);
            Assert.NotEqual(ReturnCode.Success, oWBS.ManageTask(ref oRule, TaskOperations.Update));
            Assert.Equal(0L, TestSession.Scalar("SELECT count(*) FROM WBS_TASK_RULES WHERE TASK_ID = {0}::int", iBuild.ToString()));
            Assert.Equal("The task was saved, but its new rules were not created.", oBaton.Messages.Cast<object>().Last().ToString());
        }

        /// <summary>
        /// GetPlannedProgressAsOn reads a task's progress on a date from its rules, or by time from its dates (a summary task is refused);
        /// ManageProjectedProgressofChildTasks gives the child tasks of a summary task its projected-progress setting, read back by
        /// GetTaskList (the summary task itself and the tasks of other parents keep theirs); a task id of 0 is refused.
        /// </summary>
        [Fact]
        public void TaskProgressOnADateIsReadAndChildTasksTakeProjectedProgress()
        {
            CBaton oBaton = SignedInAs(60240, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 60241, 60250, "PRJ");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Build", 60260, out int iBuild, (oRow, oInput) =>
            {
                oRow["IS_SUMMARY"] = 1;
                oRow["WBS_CODE"] = "BUILD";
            }), oBaton);
            foreach (string sName in new[] { "Dig", "Pour" })
            {
                Succeeded(CreateTask(oWBS, iWBSId, sName, 60260, out int iTaskId, (oRow, oInput) => oRow["PARENT_ID"] = iBuild), oBaton);
            }
            Succeeded(CreateTask(oWBS, iWBSId, "Survey", 60260, out int iSurvey), oBaton);

            // GetPlannedProgressAsOn: on 15 March the rule planned to finish on 10 March (40 percent) is due, the one of 20 March is not;
            // the forecast has the first rule late, on 16 March. A summary task is refused.
            foreach ((int iRule, int iPercent, string sPlan, string sForecast) in new[] { (60261, 40, "2026-03-10", "2026-03-16"), (60262, 100, "2026-03-20", "2026-03-20") })
            {
                TestSession.Query("INSERT INTO WBS_TASK_RULES (WBS_TASK_RULE_ID, TASK_ID, TASK_REV_NO, RULE_ID, COMPLETION_PERCENTAGE, PLAN_FINISH_DATE, FORECAST_FINISH_DATE) VALUES ({0}::int, {1}::int, 0, {0}::int, {2}::int, {3}::timestamp, {4}::timestamp) RETURNING TASK_ID",
                    iRule.ToString(), iSurvey.ToString(), iPercent.ToString(), sPlan, sForecast);
            }
            DataSet oProgress = null;
            Assert.Equal(ReturnCode.NoError, oWBS.GetPlannedProgressAsOn(iSurvey, new DateTime(2026, 3, 15), ref oProgress));
            DataRow oAsOn = oProgress.Tables[0].Rows[0];
            Assert.Equal("40 0", Convert.ToDecimal(oAsOn["PLANNED_PROGRESS"]).ToString("0") + " " + Convert.ToDecimal(oAsOn["FORECAST_PROGRESS"]).ToString("0"));
            // A task of progress by time (PROGRESS_VALUE_TYPE 1) has the share of each period gone by the date: on 11 March half its plan
            // (1-21 March) and forecast (6-16 March), none of its early period (from 11 March), all of its late one (ended 1 March).
            int iDig = Convert.ToInt32(TestSession.Scalar("UPDATE WBS_DETAILS SET PROGRESS_VALUE_TYPE = 1, PLAN_START_DATE = '2026-03-01', PLAN_FINISH_DATE = '2026-03-21', FORECAST_START_DATE = '2026-03-06', FORECAST_FINISH_DATE = '2026-03-16', EARLY_START_DATE = '2026-03-11', EARLY_FINISH_DATE = '2026-03-21', LATE_START_DATE = '2026-02-19', LATE_FINISH_DATE = '2026-03-01' WHERE WBS_ID = {0}::int AND TASK_NAME = 'Dig' RETURNING TASK_ID", iWBSId.ToString()));
            Assert.Equal(ReturnCode.NoError, oWBS.GetPlannedProgressAsOn(iDig, new DateTime(2026, 3, 11), ref oProgress));
            Assert.Equal("50 50 0 100", string.Join(" ", new[] { "PLANNED_PROGRESS", "FORECAST_PROGRESS", "EARLY_PROGRESS", "LATE_PROGRESS" }.Select(c => Convert.ToDecimal(oProgress.Tables[0].Rows[0][c]).ToString("0"))));
            Assert.Equal(ReturnCode.Failure, oWBS.GetPlannedProgressAsOn(iBuild, new DateTime(2026, 3, 15), ref oProgress));
            Assert.Equal("The planned progress of a summary task is read from its child tasks, not on a date.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());

            Assert.Equal(ReturnCode.NoError, oWBS.ManageProjectedProgressofChildTasks(iBuild, 1));
            Assert.Equal(ReturnCode.Failure, oWBS.ManageProjectedProgressofChildTasks(0, 1));
            Assert.Equal("The task id is missing or the projected-progress flag is not valid.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());
            DataSet oTasks = null;
            Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME", "IS_PROJECTED_PROGRESS" }, false, ref oTasks), oBaton);
            Assert.Equal("Build:0 Dig:1 Pour:1 Survey:0", string.Join(" ", oTasks.Tables["TASKS"].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["SLNO"])).Select(r => r["TASK_NAME"] + ":" + (r["IS_PROJECTED_PROGRESS"] is DBNull ? 0 : Convert.ToInt32(r["IS_PROJECTED_PROGRESS"])))));
        }
            /// <summary>
        /// IssueTask issues the documents linked to a task (CDocument.IssueDocument) and closes the task, read back by
        /// GetTaskList with who issued it; a second task with its own document gives a second; a task with no linked document is refused.
        /// </summary>
        [Fact]
        public void TasksWithLinkedDocumentsAreIssued()
        {
            CBaton oBaton = SignedInAs(61700, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 61701, 61750, "ISS");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            new DocumentTests();
            CDocument oDocument = DocumentTests.SignedIn(61705, out CBaton oDocBaton);
            List<int> liTasks = new List<int>();
            foreach (string sName in new[] { "Drawing", "Report", "Meeting" })
            {
                Succeeded(CreateTask(oWBS, iWBSId, sName, 61760, out int iTaskId), oBaton);
                liTasks.Add(iTaskId);
            }
            List<int> liDocs = new List<int>();
            for (int i = 0; i < 2; i++)
            {
                DataSet oAdd = DocumentTests.AddInput(oDocument, TestSession.Unique("ISS").Replace(' ', '-'));
                Succeeded(oDocument.AddDocument(ref oAdd), oDocBaton);
                liDocs.Add(Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]));
                Succeeded(RelateDocument(oWBS, liTasks[i], liDocs[i]), oBaton);
            }
            for (int i = 0; i < 2; i++)
            {
                Assert.True(oWBS.IssueTask(liTasks[i], new DateTime(2026, 3, 2)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
                Assert.Equal((int)CEnumerator.Document.DocumentStatus.ISSUED, Convert.ToInt32(TestSession.Scalar("SELECT DOC_STATUS FROM DOC_INFO WHERE IDOC_ID = {0}", liDocs[i].ToString())));
            }
            Assert.Equal(ReturnCode.Failure, oWBS.IssueTask(liTasks[2], new DateTime(2026, 3, 2)));
            Assert.Equal("No document is linked to the task, so it cannot be issued.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());
            DataSet oTasks = null;
            Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME", "STATUS", "RELEASED_BY" }, false, ref oTasks), oBaton);
            string sClosed = " " + (int)CEnumerator.ObjectStatus.Closed + " ";
            Assert.Equal(new[] { "Drawing" + sClosed + sUser, "Report" + sClosed + sUser, "Meeting" },
                oTasks.Tables["TASKS"].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["SLNO"])).Select(r => r["RELEASED_BY"] is DBNull ? r["TASK_NAME"] + "" : r["TASK_NAME"] + " " + r["STATUS"] + " " + r["RELEASED_BY"]));
            // An issued task is closed: CompleteTask refuses it (its STATUS is the Closed that ValidateCompleteTask reads).
            Assert.NotEqual(ReturnCode.Success, oWBS.CompleteTask(CompleteTaskInput(oWBS, liTasks[0])));
            Assert.Equal("The task is closed (issued), so it cannot be completed.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());
        }
        /// <summary>
        /// CompleteLinkedTasks (a document's workflow run complete) completes the tasks linked to the document when its
        /// project completes such tasks, read back by GetTaskList at 100 percent; a project that does not keeps them open, and a
        /// task whose linked document is still in work is refused.
        /// </summary>
        [Fact]
        public void TasksLinkedToADocumentAreCompletedWithIt()
        {
            CBaton oBaton = SignedInAs(61720, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 61721, 61770, "LNK");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            new DocumentTests();
            CDocument oDocument = DocumentTests.SignedIn(61725, out CBaton oDocBaton);
            List<int> liDocs = new List<int>();
            foreach (bool bRelease in new[] { true, false })
            {
                DataSet oAdd = DocumentTests.AddInput(oDocument, TestSession.Unique("LNK").Replace(' ', '-'));
                Succeeded(oDocument.AddDocument(ref oAdd), oDocBaton);
                liDocs.Add(Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]));
                if (bRelease)
                {
                    DataSet oRelease = oDocument.GetSchemaRelease();
                    oRelease.Tables["INPUT_MAIN"].Rows.Add(1, liDocs[0], "released", 0, DBNull.Value, DBNull.Value);
                    DataTable oErrors = null;
                    Succeeded(oDocument.Release(oRelease, ref oErrors), oDocBaton);
                }
            }
            foreach (string sName in new[] { "Drawing", "Check", "Report" })
            {
                Succeeded(CreateTask(oWBS, iWBSId, sName, 61780, out int iTaskId), oBaton);
                Succeeded(RelateDocument(oWBS, iTaskId, liDocs[sName == "Report" ? 1 : 0]), oBaton);
            }
            Func<string> fProgress = () =>
            {
                DataSet oTasks = null;
                Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME", "PERCENT_COMPLETED" }, false, ref oTasks), oBaton);
                return string.Join(" ", oTasks.Tables["TASKS"].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["SLNO"])).Select(r => r["TASK_NAME"] + ":" + (r["PERCENT_COMPLETED"] is DBNull ? 0 : Convert.ToInt32(r["PERCENT_COMPLETED"]))));
            };
            Assert.Equal(ReturnCode.Success, oWBS.CompleteLinkedTasks(liDocs[0]));
            Assert.Equal("Drawing:0 Check:0 Report:0", fProgress());
            TestSession.Query("UPDATE ORDER_MASTER SET COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE = 1 WHERE ORDER_ID = (SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = {0}::int) RETURNING ORDER_ID", iWBSId.ToString());
            Assert.True(oWBS.CompleteLinkedTasks(liDocs[0]) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(ReturnCode.Fatal, oWBS.CompleteLinkedTasks(liDocs[1]));
            Assert.True(oBaton.Messages.Any(m => m.Message == "A document linked to the task is not released yet, so the task cannot be completed."), string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal("Drawing:100 Check:100 Report:0", fProgress());
        }

        /// <summary>
        /// ManageNotification checks a task's new user notifications (the users exist, Interface #1; the task has none for
        /// the same user and event, BizLogic #30043) and refuses one whose event type it does not know: NotificationEventType names none;
        /// ManageNotificationExtendToChild for the task alone refuses it too.
        /// </summary>
        [Fact]
        public void TaskNotificationOfAnUnknownEventTypeIsRefused()
        {
            CBaton oBaton = SignedInAs(66070, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 66071, 66070, "NTF");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Notify", 66080, out int iTaskId), oBaton);
            DataSet oInput = oWBS.GetSchemaManageNotification();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, iTaskId);
            foreach (string sLogin in new[] { sUser, "NOBODY66070" })
            {
                DataRow oRow = oInput.Tables["INPUT_ADD_TASK_NOTIFICATION"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["LOGIN_NAME"] = sLogin;
                oRow["NOTIFICATION_EVENT_TYPE"] = 1;
                oRow["ON_EVENT"] = 1;
                oRow["ON_DELAY_EVENT"] = 0;
                oInput.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows.Add(oRow);
            }
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oWBS.ManageNotification(ref oInput));
            Assert.Equal("A notification names an event type that task notifications do not know. | A user named for a notification does not exist.", string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal(0L, Convert.ToInt64(TestSession.Scalar("SELECT COUNT(*) FROM WBS_TASK_NOTIFICATION WHERE TASK_ID = {0}", iTaskId.ToString())));
            DataSet oOwn = oWBS.GetSchemaManageNotificationExtendToChild();
            oOwn.Tables["INPUT_MAIN"].Rows.Add(1, iTaskId, 0);
            oOwn.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows.Add(1, sUser, 1, 1, DBNull.Value, DBNull.Value, 0);
            Assert.Equal(ReturnCode.Failure, oWBS.ManageNotificationExtendToChild(ref oOwn));
        }

        /// <summary>
        /// StartWorkFlow takes a task on its released workflow team, which ManageTask's create gives it (AssignWF: the
        /// task's FullControl, every right of the type on its node; the team not among those checked in, WF #58), through the workflow's assign validation
        /// (GetSchemaStartWorkFlow gives the assign input) and reads the task (BizLogic #30187); a task without an id is refused,
        /// and so is a user without the task's start-workflow right on its genealogy node (CAN_START_WORKFLOW); once it is granted the
        /// right passes, the workflow's assign validation takes the task (its project, GANTT #4; the objects mapped to it, ATTACHMENT #82;
        /// its documents' check-out, TASKMANAGER #3) and the run is written under TSK with its first routing; its mail reads its link settings (WORKFLOW #107@CUtility.GetMessageMapFields).
        /// ManageTask then removes the started task with its run (flushed first) and the run's routing rows.
        /// </summary>
        [Fact]
        public void TaskWorkflowStartsOnceItsStartRightIsGiven()
        {
            CBaton oBaton = SignedInAs(66050, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 66051, 66050, "SWF");
            int iTeamId = ChangeRequestTests.ReleasedTeam(66054);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            GrantTaskRights(66055, 66060, sUser, CEnumerator.Task.Security.View, CEnumerator.Task.Security.DELETE, CEnumerator.Task.Security.FLUSH_WORKFLOW);
            Succeeded(CreateTask(oWBS, iWBSId, "Review", 66060, out int iTaskId, (oRow, oInput) => oRow["WF_TEAM_ID"] = iTeamId), oBaton);
            Assert.Equal(iTeamId.ToString(), TestSession.Scalar("SELECT WF_TEAM_ID FROM WBS_DETAILS WHERE TASK_ID = {0}::int", iTaskId.ToString()).ToString());
            const string sNoRight = "You have not been given the right to start workflow on the object, which is secured at the security genealogy T66060. Ask the administrator for the right.";
            foreach (string sTask in new[] { "", iTaskId.ToString(), "granted" })
            {
                if (sTask == "granted")
                {
                    GrantTaskRights(69082, 66060, sUser, CEnumerator.Task.Security.START_WORKFLOW);
                }
                oBaton.Messages.Clear();
                ReturnCode eStart = oWBS.StartWorkFlow(StartInput(oWBS, sTask == "" ? 0 : iTaskId, sUser));
                string sMessages = string.Join(" | ", oBaton.Messages.Select(m => m.Message));
                Assert.True((eStart == ReturnCode.Success) == (sTask == "granted"), sMessages);
                Assert.True(sTask == "" ? sMessages == "The task whose workflow is to start is not given." : sTask == "granted" ? sMessages == "" : sMessages.Contains(sNoRight), sMessages);
            }
            Assert.Equal("1 0", TestSession.Scalar("SELECT COUNT(*) || ' ' || min(S.STAGE_ID - 1) FROM WF_RUN R JOIN WF_RUN_STAGE_STATUS S ON S.RUN_ID = R.RUN_ID WHERE R.OBJECT_ID = {0} AND R.OBJECT_TYPE = 'TSK' AND R.WF_TEAM_ID = {1}", iTaskId.ToString(), iTeamId.ToString()));
            Assert.Equal(sUser + ":Task Review has been assigned to you in its workflow by Planner 66050.", TestSession.Scalar("SELECT R.MAIL_TO || ':' || B.SUBJECT FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID WHERE B.OBJECT_ID = {0} AND B.OBJECT_TYPE = {1} AND B.OPERATION_ID = 54", iTaskId.ToString(), ((int)CEnumerator.Objects.TASK).ToString()));
            // RemoveTask flushes the run first with Remove (the task's FlushWorkflow right), then its batch removes the run with its
            // routings, stages, logs and lock (#2013); GetTaskList no longer lists the task.
            string sRunId = RunOf(iTaskId);
            DataSet oRemove = TaskInput(oWBS, TaskOperations.Delete, iTaskId);
            Succeeded(oWBS.ManageTask(ref oRemove, TaskOperations.Delete), oBaton);
            DataSet oTasks = null;
            Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME" }, false, ref oTasks), oBaton);
            Assert.Empty(oTasks.Tables["TASKS"].Rows);
            Assert.Equal("", RunLeft(sRunId));
        }

        /// <summary>The run of a task (WF_RUN of its id and type TSK).</summary>
        internal static string RunOf(int iTaskId)
        {
            return TestSession.Scalar("SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0}::int AND OBJECT_TYPE = 'TSK'", iTaskId.ToString()).ToString();
        }

        /// <summary>The workflow run tables (WF_RUN*, the operation logs) that still hold rows of a run: none once its task is removed.</summary>
        internal static object RunLeft(string sRunId)
        {
            return TestSession.Scalar("WITH T AS MATERIALIZED (SELECT TABLE_NAME::text AS N FROM information_schema.columns WHERE TABLE_SCHEMA = 'public' AND COLUMN_NAME = 'run_id' AND (TABLE_NAME LIKE 'wf_run%' OR TABLE_NAME LIKE '%operation_log')) "
                + "SELECT coalesce(string_agg(N, ' '), '') FROM T WHERE (xpath('/row/c/text()', query_to_xml(format('SELECT count(*) AS c FROM %I WHERE RUN_ID = %s', N, {0}::int), false, true, '')))[1]::text <> '0'", sRunId);
        }

        /// <summary>
        /// ReviseTask revises two tasks, GetTaskList reads each back at revision 1; a task id of 0 is refused.
        /// Asked for as a process's (RevisePurpose.Process) it is not gated by the task's CreateSubtask right; asked for otherwise it is, and a user without that right is refused.
        /// </summary>
        [Fact]
        public void RevisedTaskIsReadBackAtItsNextRevision()
        {
            CBaton oBaton = SignedInAs(62600, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 62601, 62600, "REV");
            GrantWBSRights(62604, sUser, CEnumerator.Masters.Security.Revise);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Frame", 62610, out int iFrame), oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Roof", 62610, out int iRoof), oBaton);
            DataTable oErrors = null;
            Assert.Equal(ReturnCode.Failure, oWBS.ReviseTask(0, ref oErrors));
            Assert.Contains("The input is missing or not valid.", oBaton.Messages.Select(m => m.ToString()));
            // A task of a completed WBS (STATUS 2, as CompleteWBS writes it) is not revised.
            TestSession.Query("UPDATE WBS_HEADER SET STATUS = 2 WHERE WBS_ID = {0}::int RETURNING WBS_ID", iWBSId.ToString());
            Assert.NotEqual(ReturnCode.Success, oWBS.ReviseTask(iRoof, ref oErrors, eRevisePurpose: CEnumerator.Task.RevisePurpose.Process));
            Assert.Contains("The work breakdown structure of the task is completed: its tasks cannot be revised.", oBaton.Messages.Select(m => m.ToString()));
            TestSession.Query("UPDATE WBS_HEADER SET STATUS = 1 WHERE WBS_ID = {0}::int RETURNING WBS_ID", iWBSId.ToString());
            Succeeded(oWBS.ReviseTask(iRoof, ref oErrors, eRevisePurpose: CEnumerator.Task.RevisePurpose.Process), oBaton);
            // Asked for otherwise, each task it revises is gated by its CreateSubtask right, the Create right of its node: the user has it,
            // one with the WBS Revise right alone is refused.
            Succeeded(oWBS.ReviseTask(iFrame, ref oErrors), oBaton);
            CBaton oOther = SignedInAs(71100, out string sOther, true);
            GrantWBSRights(71101, sOther, CEnumerator.Masters.Security.Revise);
            Assert.NotEqual(ReturnCode.Success, new CWorkBreakdownStructure(ref oOther).ReviseTask(iRoof, ref oErrors));
            Assert.Contains(oOther.Messages.Select(m => m.ToString()), m => m.Contains("the right to add"));
            DataSet oTasks = null;
            Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME", "TASK_REVNO", "STATUS" }, false, ref oTasks), oBaton);
            // Each is back to not started (STATUS 0).
            Assert.Equal("Frame:1:0 Roof:1:0", string.Join(" ", oTasks.Tables["TASKS"].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["SLNO"])).Select(r => r["TASK_NAME"] + ":" + r["TASK_REVNO"] + ":" + r["STATUS"])));
        }
    
        /// <summary>
        /// ManageTaskEventLog logs two events on a task in one call for a user with the task's View right (its Manager_View),
        /// GetTaskDetails' EventDetails reads both back and, once one is removed, the other alone; a user with only the node's Create and
        /// Edit rights is refused, as is an event dated after now or before the project starts, and a call naming no task (with the input check's message).
        /// </summary>
        [Fact]
        public void TaskEventsLoggedAreReadBack()
        {
            CBaton oBaton = SignedInAs(71102, out string sUser, true);
            int iWBSId = WBSForTasks(oBaton, sUser, 71103, 71110, "EVL");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Pour", 71120, out int iTaskId), oBaton);
            DataSet oLog = oWBS.GetSchemaManageTaskEventLog();
            oLog.Tables["INPUT_MAIN"].Rows.Add(1, iTaskId, DBNull.Value);
            oLog.Tables["INPUT_EVENT_LOG_ADD"].Rows.Add(1, DBNull.Value, DBNull.Value, "<p>Rain</p>", "Rain", DBNull.Value);
            oLog.Tables["INPUT_EVENT_LOG_ADD"].Rows.Add(1, DBNull.Value, DBNull.Value, "<p>Crane down</p>", "Crane down", DBNull.Value);
            Assert.NotEqual(ReturnCode.Success, oWBS.ManageTaskEventLog(oLog.Copy()));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("the right to view"));
            GrantTaskRights(71106, 71120, sUser, CEnumerator.Task.Security.View);
            Succeeded(oWBS.ManageTaskEventLog(oLog), oBaton);
            Func<string> fEvents = () =>
            {
                DataSet oDetails = null;
                Succeeded(oWBS.GetTaskDetails(new List<CEnumerator.Task.TaskProperties> { CEnumerator.Task.TaskProperties.EventDetails }, ref oDetails, iTaskId), oBaton);
                return string.Join(",", oDetails.Tables["WBS_TASK_EVENT_LOG"].Rows.Cast<DataRow>().Select(r => r["REMARKS_TEXT"]));
            };
            Assert.Equal("Rain,Crane down", fEvents());
            DataSet oRemove = oWBS.GetSchemaManageTaskEventLog();
            oRemove.Tables["INPUT_MAIN"].Rows.Add(1, iTaskId, DBNull.Value);
            oRemove.Tables["INPUT_EVENT_LOG_REMOVE"].Rows.Add(1, oLog.Tables["INPUT_EVENT_LOG_ADD"].Rows[0]["EVENT_LOG_ID"]);
            Succeeded(oWBS.ManageTaskEventLog(oRemove), oBaton);
            Assert.Equal("Crane down", fEvents());
            foreach (DateTime dWhen in new[] { DateTime.Now.AddDays(2), new DateTime(2025, 12, 1) })
            {
                DataSet oDated = oWBS.GetSchemaManageTaskEventLog();
                oDated.Tables["INPUT_MAIN"].Rows.Add(1, iTaskId, DBNull.Value);
                oDated.Tables["INPUT_EVENT_LOG_ADD"].Rows.Add(1, DBNull.Value, dWhen, "<p>Then</p>", "Then", DBNull.Value);
                Assert.NotEqual(ReturnCode.Success, oWBS.ManageTaskEventLog(oDated));
                Assert.Contains(dWhen.Year == 2025 ? "An event cannot be logged at a date before its project starts." : "An event cannot be logged at a date after now.", oBaton.Messages.Select(m => m.ToString()));
            }
            DataSet oNoTask = oWBS.GetSchemaManageTaskEventLog();
            oNoTask.Tables["INPUT_MAIN"].Rows.Add(1, DBNull.Value, DBNull.Value);
            Assert.NotEqual(ReturnCode.Success, oWBS.ManageTaskEventLog(oNoTask));
            Assert.Contains("Column TASK_ID of input table INPUT_MAIN has no value in row 1.", oBaton.Messages.Select(m => m.ToString()));
        }

        /// <summary>
        /// BulkUpdate edits two tasks in one call (each row a full task edit through UpdateTask) and GetTaskList reads their new
        /// names and remarks back; a row whose name is emptied is refused with its message in its row (UpdateTask answers its validation's refusal as Exception) and keeps its old name.
        /// </summary>
        [Fact]
        public void TasksEditedInBulkAreReadBack()
        {
            CBaton oBaton = SignedInAs(64200, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 64201, 64200, "BUP");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Excavate", 64210, out int iFirst), oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Backfill", 64210, out int iSecond), oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Compact", 64210, out int iThird), oBaton);
            DataSet oInput = oWBS.GetSchemaBulkUpdate();
            int iProcess = 0;
            foreach (KeyValuePair<int, string> oTask in new Dictionary<int, string> { { iFirst, "Excavate trench" }, { iSecond, "Backfill trench" }, { iThird, "" } })
            {
                DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
                foreach (DataColumn oColumn in oInput.Tables["INPUT_MAIN"].Columns.Cast<DataColumn>().Where(c => !c.AllowDBNull))
                {
                    oRow[oColumn] = oColumn.DataType == typeof(string) ? "" : Convert.ChangeType(0, oColumn.DataType);
                }
                oRow["PROCESS_ID"] = ++iProcess;
                oRow["TASK_ID"] = oTask.Key;
                oRow["WBS_ID"] = iWBSId;
                oRow["TASK_NAME"] = oTask.Value;
                oRow["REMARKS"] = "Edited " + iProcess;
                oRow["GENO_KEY"] = 64210;
                oRow["STATUS"] = (int)CEnumerator.Task.Status.Unassigned;
                oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
            }
            TestSession.Query("UPDATE WBS_DETAILS SET STATUS = 1 WHERE TASK_ID::text = {0} RETURNING TASK_ID", iSecond.ToString());
            oBaton.Messages.Clear();
            oWBS.BulkUpdate(ref oInput);
            Assert.True(string.Join(" ", oInput.Tables["INPUT_MAIN"].Rows.Cast<DataRow>().Select(r => r["_PROCESS_STATUS_"].ToString())) == "1 1 -99", string.Join(" ", oInput.Tables["INPUT_MAIN"].Rows.Cast<DataRow>().Select(r => r["_PROCESS_STATUS_"].ToString())) + " | " + string.Join(" | ", oBaton.Messages));
            Assert.Contains("The task name cannot be empty.", oInput.Tables["INPUT_MAIN"].Rows[2]["_NUCLEUS_ERROR_MESSAGE_"].ToString());
            DataSet oTasks = null;
            Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME", "REMARKS" }, false, ref oTasks), oBaton);
            Assert.Equal("Excavate trench:Edited 1 Backfill trench:Edited 2 Compact:", string.Join(" ", oTasks.Tables["TASKS"].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["SLNO"])).Select(r => r["TASK_NAME"] + ":" + r["REMARKS"])));
            Assert.DoesNotContain(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("BIZLOGIC_TASK") || m.Contains("query 1101 ") || m.Contains("query 1016 "));
            TestSession.Query("UPDATE WBS_DETAILS SET PLAN_START_DATE = getdate() - interval '20 days', PLAN_FINISH_DATE = getdate() - interval '10 days', WORK_PERCENT = 40 WHERE TASK_ID::text = {0} RETURNING TASK_ID", iFirst.ToString());
            TestSession.Query("UPDATE WBS_DETAILS SET PLAN_START_DATE = getdate() + interval '10 days', PLAN_FINISH_DATE = getdate() + interval '20 days' WHERE TASK_ID::text = {0} RETURNING TASK_ID", iSecond.ToString());
            oBaton.Messages.Clear();
            Assert.True(oWBS.UpdateWBSPercentage(iWBSId) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME", "PLANNED_PERCENT", "PERCENT_COMPLETED" }, false, ref oTasks), oBaton);
            Assert.Equal("Excavate trench:100/40 Backfill trench:0/0", string.Join(" ", oTasks.Tables["TASKS"].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["SLNO"])).Take(2).Select(r => r["TASK_NAME"] + ":" + Convert.ToDecimal(r["PLANNED_PERCENT"]).ToString("0.##") + "/" + Convert.ToDecimal(r["PERCENT_COMPLETED"]).ToString("0.##"))));
        }
        /// <summary>
        /// UpdateWBSPercentage (BulkUpdate's last step) rolls the tasks up by budgeted duration (the project's default progress basis):
        /// Build, a summary task over Pour (100 percent, 3 days, its forecast gone by) and Cure (0, 1 day), comes to 75 percent actual and forecast;
        /// the WBS, Build and Clean (50 percent) 4 days each, comes to 62.5, kept on its project as 63. Pour, planned to start before Build,
        /// marks both with a schedule violation. A WBS id of 0 is refused.
        /// </summary>
        [Fact]
        public void WBSPercentageRollsUpThroughSummaryTasks()
        {
            CBaton oBaton = SignedInAs(65650, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 65651, 65650, "RUP");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Dictionary<string, int> oIds = new Dictionary<string, int>();
            foreach (string[] asTask in new[] { new[] { "Build", "", "4", "0" }, new[] { "Pour", "Build", "3", "100" }, new[] { "Cure", "Build", "1", "0" }, new[] { "Clean", "", "4", "50" } })
            {
                Succeeded(CreateTask(oWBS, iWBSId, asTask[0], 65660, out int iTaskId, (oRow, oInput) =>
                {
                    oRow["PARENT_ID"] = asTask[1] == "" ? DBNull.Value : oIds[asTask[1]];
                    oRow["IS_SUMMARY"] = asTask[0] == "Build" ? 1 : 0;
                    oRow["WBS_CODE"] = asTask[0] == "Build" ? "BUILD" : "";
                }), oBaton);
                oIds[asTask[0]] = iTaskId;
                TestSession.Query("UPDATE WBS_DETAILS SET BUDGETED_DURATION = {1}::numeric, WORK_PERCENT = {2}::numeric, PLAN_START_DATE = date_trunc('day', getdate()) - interval '5 days', PLAN_FINISH_DATE = date_trunc('day', getdate()) + interval '5 days' WHERE TASK_ID::text = {0} RETURNING TASK_ID", iTaskId.ToString(), asTask[2], asTask[3]);
            }
            TestSession.Query("UPDATE WBS_DETAILS SET STATUS = {1}::int, PLAN_START_DATE = getdate() - interval '9 days', FORECAST_START_DATE = getdate() - interval '9 days', FORECAST_FINISH_DATE = getdate() - interval '1 day' WHERE TASK_ID::text = {0} RETURNING TASK_ID", oIds["Pour"].ToString(), ((int)CEnumerator.Task.Status.InProgress).ToString());
            oBaton.Messages.Clear();
            Assert.True(oWBS.UpdateWBSPercentage(iWBSId) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataSet oTasks = null;
            Succeeded(oWBS.GetTaskList(iWBSId, null, new[] { "TASK_NAME", "PERCENT_COMPLETED", "FORECAST_PERCENT", "SCHEDULE_VIOLATION" }, false, ref oTasks), oBaton);
            Assert.Equal("Build:75/75/1 Pour:100/100/1 Cure:0/0/0 Clean:50/0/0", string.Join(" ", oTasks.Tables["TASKS"].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["SLNO"]))
                .Select(r => r["TASK_NAME"] + ":" + Convert.ToDecimal(r["PERCENT_COMPLETED"]).ToString("0.##") + "/" + Convert.ToDecimal(r["FORECAST_PERCENT"]).ToString("0.##") + "/" + r["SCHEDULE_VIOLATION"])));
            Assert.Equal("63", TestSession.Scalar("SELECT O.PERCENTAGE_COMPLETED_ORDER::text FROM ORDER_MASTER O JOIN WBS_HEADER H ON H.ORDER_ID = O.ORDER_ID WHERE H.WBS_ID::text = {0}", iWBSId.ToString()));
            // Pour is under way (a workflow started it), Cure is not started: Build, their summary task, is under way.
            Assert.Equal((int)CEnumerator.Task.Status.InProgress, Convert.ToInt32(TestSession.Scalar("SELECT STATUS FROM WBS_DETAILS WHERE TASK_ID::text = {0}", oIds["Build"].ToString())));
            Assert.NotEqual(ReturnCode.Success, oWBS.UpdateWBSPercentage(0));
        }

        /// <summary>
        /// TaskScheduleAndStartWorkflow reads its task and checks the WBS Calendar right on the task's WBS (the WBS object type's edit right,
        /// which SKIP_EDIT_SECURITY skips), reads the task and those below it (WBS #47/#10) and schedules each: ScheduleTask reads the task and the
        /// day of the system calendar, and stops in AutoCorrectSchedules at WBS #22, so nothing is kept. A project that has ended is refused.
        /// </summary>
        [Fact]
        public void TaskScheduleChecksTheCalendarRightOfItsWBS()
        {
            CBaton oBaton = SignedInAs(64220, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 64221, 64220, "TSW");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            int iTaskId = CreateScheduledTask(oWBS, oBaton, iWBSId, "Pour", 64230, 0);
            DataSet oInput = oWBS.GetSchemaTaskScheduleAndStartWorkflow();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, iTaskId);
            foreach (string sEnd in new[] { "now() + interval '1 year'", "now() - interval '1 day'" })
            {
                TestSession.Query("UPDATE ORDER_MASTER SET END_DATE = " + sEnd + " WHERE ORDER_ID = (SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = {0}::int) RETURNING ORDER_ID", iWBSId.ToString());
                oBaton.Messages.Clear();
                Assert.Equal(ReturnCode.Failure, oWBS.TaskScheduleAndStartWorkflow(oInput, false));
                Assert.Equal(sEnd.Contains("-") ? "The project of the task has ended: its tasks cannot be scheduled."
                    : "The request failed: The SQL bank has no query 22 for module WBS. | The schedule of the task could not be corrected to its plan dates: it is not scheduled.", string.Join(" | ", oBaton.Messages));
                Assert.Equal("0", TestSession.Scalar("SELECT STATUS::text FROM WBS_DETAILS WHERE TASK_ID = {0}::int", iTaskId.ToString()));
            }
        }
    

        /// <summary>
        /// Task level: actual effort booked on a task by role (ManageRoleActualDuration, WBS_TASK_GROUP_ACTUAL) and by resource
        /// (ManageResourceActualDuration, WBS_TASK_RESOURCE_ACTUAL). Two rows of each go in; the second is changed (the update reads the
        /// task's rows back) and the first removed, as each kind's list and details read them with the task's name; a date before the project's start is refused, as is a booking code the project does not open. The user has the task View right.
        /// </summary>
        [Fact]
        public void ActualDurationsOfATaskAreBookedByRoleAndByResource()
        {
            CBaton oBaton = SignedInAs(67340, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 67341, 67340, "ACT");
            GrantTaskRights(67344, 67350, sUser, CEnumerator.Task.Security.View);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Pour", 67350, out int iTaskId), oBaton);
            string sActivity = TestSession.Scalar("INSERT INTO TSHT_ACTIVITY_MASTER (ACTIVITY_DESCRIPTION) VALUES ('Pouring') RETURNING ACTIVITY_ID").ToString();
            TestSession.Query("INSERT INTO DISCIPLINE_MSTR (DISCPLINE_CODE, DISCPLINE_DESCRIPTION) VALUES ('D67340', 'Civil') RETURNING DISCPLINE_ID");
            TestSession.Query("INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_NAME) VALUES (67340, 'Role 67340') ON CONFLICT DO NOTHING RETURNING GROUP_CODE");
            string[] asKind = { "ROLE", "RESOURCE" };
            string[] asTable = { "WBS_TASK_GROUP_ACTUAL", "WBS_TASK_RESOURCE_ACTUAL" };
            for (int iKind = 0; iKind < 2; iKind++)
            {
                Func<DataSet> Schema = () => iKind == 0 ? oWBS.GetSchemaManageRoleActualDuration() : oWBS.GetSchemaManageResourceActualDuration();
                Func<DataSet, ReturnCode> Manage = oIn => iKind == 0 ? oWBS.ManageRoleActualDuration(oIn) : oWBS.ManageResourceActualDuration(oIn);
                // The rows are read back by GetRoleActualDurationList/Details (WBS #11/#10/#13@CWorkBreakdownStructure.CheckResourceBookingAllowed) and
                // GetResourceActualDurationList/Details (WORKBREAKDOWNSTRUCTURE #20/#21/#22@CWorkBreakdownStructure.ManageResourceActualDuration), empty before the first.
                Func<int, DataSet> Read = iId =>
                {
                    DataSet oRead = null;
                    Succeeded(iId == 0 ? (iKind == 0 ? oWBS.GetRoleActualDurationList(" AND TASK_ID = " + iTaskId, ref oRead) : oWBS.GetResourceActualDurationList(" AND TASK_ID = " + iTaskId, ref oRead))
                        : iKind == 0 ? oWBS.GetRoleActualDurationDetails(iId, ref oRead) : oWBS.GetResourceActualDurationDetails(iId, ref oRead), oBaton);
                    return oRead;
                };
                Assert.Empty(Read(0).Tables[0].Rows);
                Action<DataRow, DateTime, decimal> Fill = (oRow, dtDate, dHours) =>
                {
                    oRow["PROCESS_ID"] = 1;
                    oRow["ACTIVITY_ID"] = sActivity;
                    oRow["DISCIPLINE_CODE"] = "D67340";
                    oRow["ACTUAL_DATE"] = dtDate;
                    oRow["ACTUAL_DURATION"] = dHours;
                };
                foreach (DateTime dtDate in new[] { new DateTime(2026, 3, 2), new DateTime(2026, 3, 3), new DateTime(2025, 6, 1) })
                {
                    DataSet oAdd = Schema();
                    oAdd.Tables["INPUT_MAIN"].Rows.Add(1, iTaskId);
                    DataRow oRow = oAdd.Tables["INPUT_ADD_" + asKind[iKind] + "_ACTUAL_DURATION"].NewRow();
                    Fill(oRow, dtDate, dtDate.Day + 2);
                    oRow["GROUP_ID"] = 67340;
                    if (iKind == 1)
                    {
                        oRow["LOGIN_NAME"] = sUser;
                    }
                    oAdd.Tables["INPUT_ADD_" + asKind[iKind] + "_ACTUAL_DURATION"].Rows.Add(oRow);
                    Assert.True((Manage(oAdd) == ReturnCode.Success) == (dtDate.Year == 2026), string.Join(" | ", oBaton.Messages));
                }
                Assert.Contains("The date of an actual duration is outside the dates of the project.", oBaton.Messages.Select(m => m.ToString()));
                DataSet oCoded = Schema();
                oCoded.Tables["INPUT_MAIN"].Rows.Add(1, iTaskId);
                DataRow oCodedRow = oCoded.Tables["INPUT_ADD_" + asKind[iKind] + "_ACTUAL_DURATION"].NewRow();
                Fill(oCodedRow, new DateTime(2026, 3, 5), 4);
                oCodedRow["GROUP_ID"] = 67340;
                if (iKind == 1)
                {
                    oCodedRow["LOGIN_NAME"] = sUser;
                }
                oCodedRow["BOOKING_CODE_ID"] = 999;
                oCoded.Tables["INPUT_ADD_" + asKind[iKind] + "_ACTUAL_DURATION"].Rows.Add(oCodedRow);
                Assert.NotEqual(ReturnCode.Success, Manage(oCoded));
                Assert.Contains("The booking code is not one of the codes open to this project, activity, discipline and role.", oBaton.Messages.Select(m => m.ToString()));
                string sIdColumn = asTable[iKind] + "_ID";
                int[] aiIds = TestSession.Query("SELECT " + sIdColumn + " FROM " + asTable[iKind] + " WHERE TASK_ID = {0}::int ORDER BY ACTUAL_DATE", iTaskId.ToString()).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])).ToArray();
                Assert.Equal(2, aiIds.Length);
                DataSet oChange = Schema();
                oChange.Tables["INPUT_MAIN"].Rows.Add(1, iTaskId);
                DataRow oUpdate = oChange.Tables["INPUT_UPDATE_" + asKind[iKind] + "_ACTUAL_DURATION"].NewRow();
                Fill(oUpdate, new DateTime(2026, 3, 4), 8);
                oUpdate[sIdColumn] = aiIds[1];
                oChange.Tables["INPUT_UPDATE_" + asKind[iKind] + "_ACTUAL_DURATION"].Rows.Add(oUpdate);
                oChange.Tables["INPUT_REMOVE_" + asKind[iKind] + "_ACTUAL_DURATION"].Rows.Add(1, aiIds[0]);
                Succeeded(Manage(oChange), oBaton);
                Assert.Equal(aiIds[1] + " 2026-03-04 8", string.Join(",", TestSession.Query("SELECT " + sIdColumn + ", ACTUAL_DATE, ACTUAL_DURATION FROM " + asTable[iKind] + " WHERE TASK_ID = {0}::int", iTaskId.ToString()).Rows.Cast<DataRow>()
                    .Select(r => r[0] + " " + Convert.ToDateTime(r[1]).ToString("yyyy-MM-dd") + " " + Convert.ToDecimal(r[2]).ToString("0"))));
                Assert.Equal("Pour 2026-03-04 Role 67340,Pour 2026-03-04 Role 67340", string.Join(",", new[] { Read(0), Read(aiIds[1]), Read(aiIds[0]) }.SelectMany(d => d.Tables[0].Rows.Cast<DataRow>())
                    .Select(r => r["TASK_NAME"] + " " + Convert.ToDateTime(r["ACTUAL_DATE"]).ToString("yyyy-MM-dd") + " " + r["GROUP_NAME"])));
            }
            DataSet oNone = null;
            Assert.NotEqual(ReturnCode.Success, oWBS.GetResourceActualDurationDetails(0, ref oNone));
            Assert.Equal("The id of the resource's actual duration (or, in a booking check, of its project) is missing.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());
        }
    

        /// <summary>
        /// A task takes a role booking (CWorkBreakdownStructure.ManageResourceLoading, WBS_TASK_GROUP_BOOKING) only when its
        /// project books time at task level (TIME_BOOKING_LEVEL 1 by UpdateProject, which a task's BOOK_RESOURCE needs); at project level (0) it is refused.
        /// Then the task-level bulk booking, beta spread and spread-details entries, the move to both levels (2) refused while the task holds
        /// bookings (171), and a resource booking on a project that books resources.
        /// </summary>
        [Fact]
        public void TaskTakesRoleBookingsOnlyWhenItsProjectBooksAtTaskLevel()
        {
            CBaton oBaton = SignedInAs(69080, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 69081, 69080, "BKG", CEnumerator.Project.Security.TimeBooking);
            int iOrderId = Convert.ToInt32(TestSession.Scalar("SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = {0}::int", iWBSId.ToString()));
            CProjects oProjects = new CProjects(ref oBaton);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Formwork", 69090, out int iTaskId), oBaton);
            // The project's time booking level, set by UpdateProject (row 17) as ADMIN (no rights field holds its OverwriteSchedule right).
            CBaton oAdmin = ProjectTests.SignedIn(69084);
            CProjects oAdminProjects = new CProjects(ref oAdmin);
            ReturnCode Level(int iLevel)
            {
                DataSet oLevel = ProjectTests.ProjectInput(oAdminProjects.GetSchemaUpdateProject(), iOrderId);
                oLevel.Tables["INPUT_MAIN"].Rows[0]["TIME_BOOKING_LEVEL"] = iLevel;
                oAdmin.Messages.Clear();
                return oAdminProjects.UpdateProject(oLevel);
            }
            TestSession.Query("INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_NAME) VALUES (69080, 'Role 69080') ON CONFLICT DO NOTHING RETURNING GROUP_CODE");
            // A booking of a role in process iProcess of a ManageResourceLoading input; with a spread, its plan dates and beta curve.
            void Book(DataSet oIn, int iProcess, int iRole, decimal dHours, bool bSpread)
            {
                oIn.Tables["INPUT_MAIN"].Rows.Add(iProcess, iTaskId);
                DataRow oRow = oIn.Tables["INPUT_ADD_RESOURCE_BOOKING"].NewRow();
                oRow["PROCESS_ID"] = iProcess;
                oRow["RESOURCE_ID"] = iRole.ToString();
                oRow["BUDGETED_DURATION"] = dHours;
                if (bSpread)
                {
                    oRow["PLAN_START_DATE"] = new DateTime(2026, 3, 2);
                    oRow["PLAN_FINISH_DATE"] = new DateTime(2026, 3, 6);
                    oRow["DISTRIBUTION"] = 0;
                    oRow["DISTRIBUTION_MODE"] = 0;
                    oRow["ALPHA_VALUE"] = 2;
                    oRow["BETA_VALUE"] = 2;
                    oRow["DISTRIBUTION_INTERVAL"] = (int)CEnumerator.Task.BetaTimeInterval.MONTH;
                    oRow["BETA_DISTRIBUTION_TYPE"] = (int)CEnumerator.Task.BetaDistibutionType.ETC;
                }
                oIn.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Add(oRow);
            }
            foreach (int iLevel in new[] { 0, 1 })
            {
                Succeeded(Level(iLevel), oAdmin);
                DataSet oLoading = oWBS.GetSchemaManageResourceLoading();
                Book(oLoading, 1, 69080, 16, false);
                oBaton.Messages.Clear();
                oWBS.ManageResourceLoading(oLoading);
                Assert.Equal(iLevel == 0 ? "The project books time at project level: its tasks take no role or resource bookings." : "", string.Join(" | ", oBaton.Messages));
                Assert.Equal(iLevel.ToString(), TestSession.Scalar("SELECT COUNT(*) FROM WBS_TASK_GROUP_BOOKING WHERE TASK_ID = {0}::int AND GROUP_ID = 69080", iTaskId.ToString()).ToString());
            }

            // ManageResourceloadingBulk books two more roles with their plan dates and beta curve and refuses an unknown role in its row;
            // GetResourceLoadingDetails reads the bookings back; BetaDistributeResDetails spreads the hours of one over its plan dates and refuses an unknown booking;
            // ManageResDistributionDetails refuses a date with more hours than the first booking has.
            TestSession.Query("INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_NAME) VALUES (69081, 'Role 69081') ON CONFLICT DO NOTHING RETURNING GROUP_CODE");
            DataSet oBulk = oWBS.GetSchemaManageResourceLoading();
            foreach (int iRole in new[] { 69081, 69080, 69089 })
            {
                Book(oBulk, iRole, iRole, 20, true);
            }
            oBaton.Messages.Clear();
            oWBS.ManageResourceloadingBulk(oBulk);
            Assert.Equal("1,1,-1 The role of the booking does not exist.", string.Join(",", oBulk.Tables["INPUT_MAIN"].Rows.Cast<DataRow>().Select(r => r["_PROCESS_STATUS_"] + (r["_NUCLEUS_ERROR_MESSAGE_"].ToString().Length > 0 ? " " + r["_NUCLEUS_ERROR_MESSAGE_"] : ""))));
            DataTable oBookings = TestSession.Query("SELECT WBS_TASK_GROUP_BOOKING_ID FROM WBS_TASK_GROUP_BOOKING WHERE TASK_ID = {0}::int ORDER BY WBS_TASK_GROUP_BOOKING_ID", iTaskId.ToString());
            DataSet oRead = null;
            Succeeded(oWBS.GetResourceLoadingDetails(oBookings.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])).ToList(), ref oRead), oBaton);
            Assert.Equal("69080 16,69081 20,69080 20", string.Join(",", oRead.Tables["RES_LOADING_HDR"].Rows.Cast<DataRow>().Select(r => r["RESOURCE_ID"] + " " + Convert.ToDecimal(r["BUDGETED_DURATION"]).ToString("0"))));
            // The task's list, the WBS's list of the task and the task's summary (GetResourceLoadingSummaryList) read the same bookings.
            foreach (int iRead in new[] { 0, 1, 2 })
            {
                Succeeded(iRead == 1 ? oWBS.GetResourceLoadingList(iWBSId, new List<int> { iTaskId }, "", ref oRead) : iRead == 0 ? oWBS.GetResourceLoadingList(iTaskId, ref oRead) : oWBS.GetResourceLoadingSummaryList(iTaskId, ref oRead), oBaton);
                Assert.Equal("69080 16,69081 20,69080 20", string.Join(",", oRead.Tables[0].Rows.Cast<DataRow>().Select(r => r["RESOURCE_ID"] + " " + Convert.ToDecimal(r["BUDGETED_DURATION"]).ToString("0"))));
            }

            DataSet oBeta = oWBS.GetSchemaBetaDistributeResDetails();
            oBeta.Tables["INPUT_MAIN"].Rows.Add(1, oBookings.Rows[1][0]);
            Succeeded(oWBS.BetaDistributeResDetails(oBeta), oBaton);
            Assert.Equal(20m, oBeta.Tables["DISTRIBUTION_DTL"].Rows.Cast<DataRow>().Sum(r => Convert.ToDecimal(r["BUDGETED_DURATION"])));
            // Weekly (interval 0, a week as a task's BETA_INTERVAL numbers it; it never returned) over three weeks: a cumulative row a week.
            TestSession.Query("UPDATE WBS_TASK_GROUP_BOOKING SET DISTRIBUTION_INTERVAL = 0, PLAN_FINISH_DATE = '2026-03-20' WHERE WBS_TASK_GROUP_BOOKING_ID = {0}::int RETURNING 1", oBookings.Rows[1][0].ToString());
            oBeta = oWBS.GetSchemaBetaDistributeResDetails();
            oBeta.Tables["INPUT_MAIN"].Rows.Add(1, oBookings.Rows[1][0]);
            Succeeded(oWBS.BetaDistributeResDetails(oBeta), oBaton);
            Assert.Equal("03-09 6.72,03-16 17.48,03-23 20", string.Join(",", oBeta.Tables["DISTRIBUTION_DTL"].Rows.Cast<DataRow>().Select(r => Convert.ToDateTime(r["DISTRIBUTION_DATE"]).ToString("MM-dd") + " " + Convert.ToDecimal(r["BUDGETED_DURATION"]).ToString("0.##"))));
            DataSet oNoBooking = oWBS.GetSchemaBetaDistributeResDetails();
            oNoBooking.Tables["INPUT_MAIN"].Rows.Add(1, 999999);
            Assert.NotEqual(ReturnCode.Success, oWBS.BetaDistributeResDetails(oNoBooking));
            Assert.Equal("The booking does not belong to a task.", oBaton.Messages[oBaton.Messages.Count - 1].ToString());

            DataSet oSpread = oWBS.GetSchemaManageResDistributionDetails();
            oSpread.Tables["INPUT_MAIN"].Rows.Add(1, oBookings.Rows[0][0]);
            oSpread.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows.Add(1, 1, new DateTime(2026, 3, 2), 17m);
            Assert.NotEqual(ReturnCode.Success, oWBS.ManageResDistributionDetails(oSpread));
            Assert.Contains("The budgeted hours of a date are more than the budgeted hours of the booking.", oBaton.Messages.Select(m => m.ToString()));
            // Within the booking's hours the spread is written (its ApplyBaseline right is the task's Edit right) and read back.
            oSpread.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[0]["BUDGETED_DURATION"] = 9m;
            oSpread.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows.Add(1, 2, new DateTime(2026, 3, 3), 7m);
            Succeeded(oWBS.ManageResDistributionDetails(oSpread), oBaton);
            Succeeded(oWBS.GetResourceLoadingDetails(Convert.ToInt32(oBookings.Rows[0][0]), ref oRead), oBaton);
            Assert.Equal("2026-03-02 9,2026-03-03 7", string.Join(",", oRead.Tables["DISTRIBUTION_DTL"].Rows.Cast<DataRow>().Select(r => Convert.ToDateTime(r["DISTRIBUTION_DATE"]).ToString("yyyy-MM-dd") + " " + Convert.ToDecimal(r["BUDGETED_DURATION"]).ToString("0"))));

            // One call that removes a booking and changes another does both: the change keeps the removal queued before it.
            Wrench_DataContract.Master.UserGroupMaster oRole = new Wrench_DataContract.Master.UserGroupMaster { GROUP_DESC = TestSession.Unique("Role") };
            Succeeded(new CMaster(ref oAdmin).CreateUserGroupMaster(oRole), oAdmin);
            DataSet oExtra = oWBS.GetSchemaManageResourceLoading();
            Book(oExtra, 1, oRole.GROUP_CODE.Value, 2, false);
            Succeeded(oWBS.ManageResourceLoading(oExtra), oBaton);
            DataSet oBoth = oWBS.GetSchemaManageResourceLoading();
            oBoth.Tables["INPUT_MAIN"].Rows.Add(1, iTaskId);
            oBoth.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows.Add(1, TestSession.Scalar("SELECT WBS_TASK_GROUP_BOOKING_ID FROM WBS_TASK_GROUP_BOOKING WHERE TASK_ID = {0}::int AND GROUP_ID = {1}::int", iTaskId.ToString(), oRole.GROUP_CODE.ToString()));
            DataRow oKept = oBoth.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].NewRow();
            oKept["PROCESS_ID"] = 1; oKept["BOOKING_ID"] = oBookings.Rows[2][0]; oKept["BUDGETED_DURATION"] = 19m;
            oBoth.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows.Add(oKept);
            Succeeded(oWBS.ManageResourceLoading(oBoth), oBaton);
            Succeeded(oWBS.GetResourceLoadingList(iTaskId, ref oRead), oBaton);
            Assert.Equal("69080 16,69081 20,69080 19", string.Join(",", oRead.Tables[0].Rows.Cast<DataRow>().Select(r => r["RESOURCE_ID"] + " " + Convert.ToDecimal(r["BUDGETED_DURATION"]).ToString("0"))));

            // Task bookings keep the project at task level: UpdateProject to both levels (2) is refused (Projects #218, 171) until ManageResourceLoading takes them off.
            Assert.NotEqual(ReturnCode.Success, Level(2));
            Assert.Equal("The project has bookings on its tasks made while it booked time at task level only: its time booking level cannot be changed from task level.", string.Join(",", oAdmin.Messages.Select(m => m.ToString())));
            foreach (DataRow oBooking in oBookings.Rows)
            {
                DataSet oRemove = oWBS.GetSchemaManageResourceLoading();
                oRemove.Tables["INPUT_MAIN"].Rows.Add(1, iTaskId);
                oRemove.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows.Add(1, oBooking[0]);
                Succeeded(oWBS.ManageResourceLoading(oRemove), oBaton);
            }
            Succeeded(Level(2), oAdmin);
            // Booked at both levels (2) and checked: a role's task bookings (69080: 36 + 4) stay within its project booking (40, CProjects.ManageResourceLoading);
            // a role with none is refused. No entry writes VALIDATE_RESOURCE_BOOKING (UpdateProject's schema has no such column).
            TestSession.Query("UPDATE ORDER_MASTER SET VALIDATE_RESOURCE_BOOKING = 1 WHERE ORDER_ID = {0}::int RETURNING ORDER_ID", iOrderId.ToString());
            DataSet oProjectBooking = oProjects.GetSchemaManageResourceLoading();
            oProjectBooking.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            DataRow oProjectRow = oProjectBooking.Tables["INPUT_ADD_RESOURCE_BOOKING"].NewRow();
            oProjectRow["PROCESS_ID"] = 1; oProjectRow["RESOURCE_ID"] = 69080; oProjectRow["BUDGETED_DURATION"] = 40;
            oProjectBooking.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Add(oProjectRow);
            Succeeded(oProjects.ManageResourceLoading(oProjectBooking), oBaton);
            DataSet oUndated = oWBS.GetSchemaManageResourceLoading();
            Book(oUndated, 1, 69080, 36, false);
            Succeeded(oWBS.ManageResourceLoading(oUndated), oBaton);
            foreach ((int iRole, decimal dHours, string sRefusal) in new[] { (69080, 5m, "The hours booked on the tasks would be more than the hours booked on the project."), (69081, 1m, "The role has no booking on the project to take the hours of its task bookings."), (69080, 4m, null) })
            {
                DataSet oLoading = oWBS.GetSchemaManageResourceLoading();
                Book(oLoading, 1, iRole, dHours, true);
                oLoading.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"] = new DateTime(2026, 3, 9);
                oLoading.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"] = new DateTime(2026, 3, 13);
                oBaton.Messages.Clear();
                oWBS.ManageResourceLoading(oLoading);
                Assert.Equal(sRefusal ?? "", string.Join(",", oBaton.Messages.Select(m => m.ToString())));
            }
            Assert.Equal("40", Convert.ToDecimal(TestSession.Scalar("SELECT SUM(BUDGETED_DURATION) FROM WBS_TASK_GROUP_BOOKING WHERE TASK_ID = {0}::int AND GROUP_ID = 69080", iTaskId.ToString())).ToString("0"));

            // A project that books resources (TIME_BOOKING_MODE 1: the resource level of WBS #9@CWorkBreakdownStructure.CheckResourceBookingAllowed) gives a new task a resource booking.
            TestSession.Query("UPDATE ORDER_MASTER SET TIME_BOOKING_MODE = 1, VALIDATE_RESOURCE_BOOKING = 0 WHERE ORDER_ID = (SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = {0}::int) RETURNING ORDER_ID", iWBSId.ToString());
            Succeeded(CreateTask(oWBS, iWBSId, "Rebar", 69090, out int iRebarId), oBaton);
            DataSet oResource = oWBS.GetSchemaManageResourceLoading();
            oResource.Tables["INPUT_MAIN"].Rows.Add(1, iRebarId);
            DataRow oResourceRow = oResource.Tables["INPUT_ADD_RESOURCE_BOOKING"].NewRow();
            oResourceRow["PROCESS_ID"] = 1;
            oResourceRow["RESOURCE_ID"] = sUser;
            oResourceRow["BUDGETED_DURATION"] = 8m;
            oResource.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Add(oResourceRow);
            oBaton.Messages.Clear();
            Succeeded(oWBS.ManageResourceLoading(oResource), oBaton);
            Assert.Equal(sUser + " 1", TestSession.Scalar("SELECT B.LOGIN_NAME || ' ' || D.BOOK_RESOURCE FROM WBS_TASK_RESOURCE_BOOKING B JOIN WBS_DETAILS D ON D.TASK_ID = B.TASK_ID WHERE B.TASK_ID = {0}::int", iRebarId.ToString()).ToString());
        }

        /// <summary>
        /// ManageTask's update relates files to a task (TASK_RELATED_FILES, with the task AttachRelatedItem right, a document's
        /// AddRelatedFiles), read back by GetTaskDetails' RelatedFiles; a file related twice is refused.
        /// </summary>
        [Fact]
        public void TaskUpdateRelatesFiles()
        {
            CBaton oBaton = SignedInAs(76040, out string sUser, true);
            int iWBSId = WBSForTasks(oBaton, sUser, 76041, 76040, "RLF");
            GrantTaskRights(76044, 76050, sUser, CEnumerator.Task.Security.Create, CEnumerator.Task.Security.Edit, CEnumerator.Task.Security.AttachRelatedItem);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Pour", 76050, out int iTaskId), oBaton);
            TestSession.Query("INSERT INTO FILE_INDEX (FILE_ID, ORIGINAL_F_NAME) VALUES (76040, 'plan.pdf'), (76041, 'photo.jpg') RETURNING FILE_ID");
            oBaton.Messages.Clear();
            foreach (int iFileId in new[] { 76040, 76041, 76041 })
            {
                DataSet oInput = TaskUpdate(oWBS, iTaskId, "Pour", "TASK_NAME", "Pour");
                DataRow oFile = oInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].NewRow();
                oFile["PROCESS_ID"] = 1;
                oFile["FILE_ID"] = iFileId;
                oInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows.Add(oFile);
                Assert.True((oWBS.ManageTask(ref oInput, TaskOperations.Update) == ReturnCode.Success) == (oBaton.Messages.Count == 0), string.Join(" | ", oBaton.Messages));
            }
            Assert.Equal("The file is already related to the task.", oBaton.Messages[0].ToString());
            DataSet oDetails = null;
            Succeeded(oWBS.GetTaskDetails(new List<CEnumerator.Task.TaskProperties> { CEnumerator.Task.TaskProperties.RelatedFiles }, ref oDetails, iTaskId), oBaton);
            Assert.Equal("76040,76041", string.Join(",", oDetails.Tables["RELATED_FILE_DETAILS"].Rows.Cast<DataRow>().Select(r => r["FILE_ID"])));
        }

        /// <summary>
        /// ManageTask's update relates a document to a task (INPUT_TASK_RELATED_ITEMS_CREATE, WBS_OBJECTS) and BulkAttachRelatedItems a
        /// second, read back by GetTaskDetails' RelatedItems; the bulk row of a document that does not exist is refused with its message;
        /// one document is taken off again (INPUT_TASK_RELATED_ITEMS_REMOVE).
        /// </summary>
        [Fact]
        public void TaskUpdateRelatesDocuments()
        {
            CBaton oBaton = SignedInAs(76200, out string sUser, true);
            int iWBSId = WBSForTasks(oBaton, sUser, 76201, 76200, "RLD");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Draw", 76210, out int iTaskId), oBaton);
            int[] aiDocs = { RelatedDocument(76205), RelatedDocument(76205) };
            Succeeded(RelateDocument(oWBS, iTaskId, aiDocs[0]), oBaton);
            // The bulk input (GetSchemaBulkImport) names the task in a row of its own for each document: the second and one that does not exist.
            DataSet oBulk = oWBS.GetSchemaBulkImport();
            foreach (int iDoc in new[] { aiDocs[1], 76299 })
            {
                int iProcess = oBulk.Tables["INPUT_MAIN"].Rows.Count + 1;
                oBulk.Tables["INPUT_MAIN"].Rows.Add(oBulk.Tables["INPUT_MAIN"].Columns.Cast<DataColumn>().Select(c => c.ColumnName == "PROCESS_ID" ? iProcess
                    : c.ColumnName == "TASK_ID" ? iTaskId : c.AllowDBNull ? DBNull.Value : c.DataType == typeof(string) ? "" : (object)0).ToArray());
                oBulk.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Add(iProcess, 0, iDoc, 0, 1, 0);
            }
            Assert.NotEqual(ReturnCode.Success, oWBS.BulkAttachRelatedItems(ref oBulk));
            Assert.Equal((int)ReturnCode.Success, Convert.ToInt32(oBulk.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"]));
            Assert.Contains("The document related to the task does not exist.", oBulk.Tables["INPUT_MAIN"].Rows[1]["_NUCLEUS_ERROR_MESSAGE_"].ToString());
            Func<IEnumerable<int>> fRelated = () =>
            {
                DataSet oDetails = null;
                Succeeded(oWBS.GetTaskDetails(new List<CEnumerator.Task.TaskProperties> { CEnumerator.Task.TaskProperties.RelatedItems }, ref oDetails, iTaskId), oBaton);
                return oDetails.Tables["RELATED_ITEM_DETAILS"].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["OBJECT_ID"]));
            };
            Assert.Equal(aiDocs, fRelated());
            DataSet oRemove = TaskInput(oWBS, TaskOperations.Update, iTaskId);
            oRemove.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows.Add(1, aiDocs[0], 0);
            Succeeded(oWBS.ManageTask(ref oRemove, TaskOperations.Update), oBaton);
            Assert.Equal(new[] { aiDocs[1] }, fRelated());
        }

        /// <summary>A document added by DocumentTests' signed-in user iLoginId.</summary>
        internal static int RelatedDocument(int iLoginId)
        {
            new DocumentTests();
            CDocument oDocument = DocumentTests.SignedIn(iLoginId, out CBaton oDocBaton);
            DataSet oAdd = DocumentTests.AddInput(oDocument, TestSession.Unique("RLD").Replace(' ', '-'));
            Succeeded(oDocument.AddDocument(ref oAdd), oDocBaton);
            return Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
        }

        /// <summary>ManageTask's update that relates document iDocId to task iTaskId (INPUT_TASK_RELATED_ITEMS_CREATE: a link of type 0, weightage 1).</summary>
        internal static ReturnCode RelateDocument(CWorkBreakdownStructure oWBS, int iTaskId, int iDocId)
        {
            DataSet oInput = TaskInput(oWBS, TaskOperations.Update, iTaskId);
            oInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Add(1, 0, iDocId, 0, 1, 0);
            return oWBS.ManageTask(ref oInput, TaskOperations.Update);
        }

        /// <summary>
        /// A task whose origin is of type OTHERS names an other unit of OTHUNIT_HDR_MSTR; one that is not there is refused.
        /// </summary>
        [Fact]
        public void TaskOfAnOtherUnitOriginNamesAKnownUnit()
        {
            CBaton oBaton = SignedInAs(67347, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 67348, 67370, "OTH");
            TestSession.Query("INSERT INTO DOC_ORG_MSTR (ID, CODE, DESCR) VALUES ({0}::int, 'OTH', 'Others') ON CONFLICT DO NOTHING RETURNING ID", ((int)CEnumerator.Document.OriginType.OTHERS).ToString());
            TestSession.Query("INSERT INTO OTHUNIT_HDR_MSTR (OTHER_UNIT_CODE) VALUES ('OU67370') RETURNING OTHER_UNIT_CODE");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            foreach (string sUnit in new[] { "OU67399", "OU67370" })
            {
                ReturnCode eCreate = CreateTask(oWBS, iWBSId, "Survey " + sUnit, 67380, out int iTaskId, (oRow, oInput) =>
                {
                    oRow["DOC_ORGIN_CODE"] = (int)CEnumerator.Document.OriginType.OTHERS;
                    oRow["ORGIN_NAME_CODE"] = sUnit;
                });
                Assert.True((eCreate == ReturnCode.Success) == (sUnit == "OU67370"), string.Join(" | ", oBaton.Messages));
            }
            Assert.Contains("The origin of the task was not found.", oBaton.Messages.Select(m => m.ToString()));
            Assert.Equal("Survey OU67370", TestSession.Scalar("SELECT string_agg(TASK_NAME, ',') FROM WBS_DETAILS WHERE WBS_ID = {0}::int", iWBSId.ToString()).ToString());
            // ValidateUpdateTask reads that type as Office (numbered apart, so the update was refused); the vendor type 1 (seeded) names a vendor.
            DataSet oUpdate = TaskUpdate(oWBS, Convert.ToInt32(TestSession.Scalar("SELECT TASK_ID FROM WBS_DETAILS WHERE WBS_ID = {0}::int", iWBSId.ToString())), "Survey OU67370", "ORGIN_NAME_CODE", "OU67370");
            Succeeded(oWBS.ManageTask(ref oUpdate, TaskOperations.Update), oBaton);
            // Its document node (GENEALOGY.OBJECT 0, as ValidateCreateTask reads it; ValidateUpdateTask's Genealogy.Objects.Document was 1, so it was refused).
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION) VALUES (74541, 0, 1, 'D74541', 'Documents') ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            foreach (int iDocGenoKey in new[] { 74542, 74541 })
            {
                oUpdate = TaskUpdate(oWBS, Convert.ToInt32(TestSession.Scalar("SELECT TASK_ID FROM WBS_DETAILS WHERE WBS_ID = {0}::int", iWBSId.ToString())), "Survey OU67370", "DOC_GENO_KEY", iDocGenoKey);
                Assert.True((oWBS.ManageTask(ref oUpdate, TaskOperations.Update) == ReturnCode.Success) == (iDocGenoKey == 74541), string.Join(" | ", oBaton.Messages));
            }
            Assert.Contains("The document genealogy level of the task does not exist.", oBaton.Messages.Select(m => m.ToString()));
            TestSession.Query("INSERT INTO VENDOR_HDR_MST (VENDOR_CODE) VALUES ('VN67370') ON CONFLICT DO NOTHING RETURNING VENDOR_CODE");
            Succeeded(CreateTask(oWBS, iWBSId, "Survey VN67370", 67380, out _, (oRow, oInput) => { oRow["DOC_ORGIN_CODE"] = 1; oRow["ORGIN_NAME_CODE"] = "VN67370"; }), oBaton);
            // The seeded customer type 3 (CMaster.AdditionalValidateAddMaster's numbering) names a customer (it was read as a discipline).
            Succeeded(CreateTask(oWBS, iWBSId, "Survey C67370", 67380, out _, (oRow, oInput) => { oRow["DOC_ORGIN_CODE"] = 3; oRow["ORGIN_NAME_CODE"] = "C67370"; }), oBaton);
        }
    

        /// <summary>
        /// ValidateUpdateTask (and ValidateCreateTask) refuse values out of their ranges, a WBS code on a plain task, document fields on a summary task and
        /// the ignoring of child weightage that a child task has, each with its text (WBS nnn@CWorkBreakdownStructure.ValidateUpdateTask had none).
        /// </summary>
        [Fact]
        public void TaskUpdateRefusesValuesItsRulesDoNotAllow()
        {
            CBaton oBaton = SignedInAs(80841, out string sUser, true);
            int iWBSId = WBSForTasks(oBaton, sUser, 80842, 80845, "VUT");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Phase", 80855, out int iPhaseId, (oRow, oInput) => { oRow["IS_SUMMARY"] = 1; oRow["WBS_CODE"] = "PH"; }), oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Dig", 80855, out int iDigId, (oRow, oInput) => oRow["PARENT_ID"] = iPhaseId), oBaton);
            // ValidateCreateTask's like refusal (COMMON 43@CWorkBreakdownStructure.ValidateCreateTask had no text).
            Assert.NotEqual(ReturnCode.Success, CreateTask(oWBS, iWBSId, "Fill", 80855, out _, (oRow, oInput) => oRow["CAPTURE_WEIGHTAGE_AS"] = 7));
            Assert.Contains("The weightage factor given is not valid.", oBaton.Messages.Select(m => m.ToString()));
            foreach (var oCase in new (int, string, string, object, string)[] {
                (iDigId, "Dig", "PRIORITY", 3, "The priority of the task must be 0, 1 or 2."),
                (iDigId, "Dig", "CONTRIBUTION_TO_PROJECT", -5, "The contribution to the project must be between 0 and 9999999."),
                (iDigId, "Dig", "ALPHA_VALUE", 100, "The alpha value of the task must be between 1 and 99."),
                (iDigId, "Dig", "WBS_CODE", "DIG", "Only a summary task takes a WBS code."),
                (iPhaseId, "Phase", "SHEET_NO", "S-1", "A summary task takes no sheet number."),
                (iPhaseId, "Phase", "VENDOR_DOC_NO", "V-1", "A summary task takes no vendor document number.") })
            {
                DataSet oUpdate = TaskUpdate(oWBS, oCase.Item1, oCase.Item2, oCase.Item3, oCase.Item4);
                oBaton.Messages.Clear();
                Assert.True(oWBS.ManageTask(ref oUpdate, TaskOperations.Update) != ReturnCode.Success, oCase.Item3);
                Assert.True(new[] { oCase.Item5 }.SequenceEqual(oBaton.Messages.Select(m => m.ToString())), string.Join(" | ", oBaton.Messages));
            }
            // A summary task ignores its child tasks' weightage only while none of them has one (WBS #10@CWorkBreakdownStructure.ValidateUpdateTask; refused with 339).
            foreach (int iWeightage in new[] { 5, 0 })
            {
                TestSession.Query("UPDATE WBS_DETAILS SET WEIGHTAGE = {1}::int WHERE TASK_ID = {0}::int RETURNING TASK_ID", iDigId.ToString(), iWeightage.ToString());
                DataSet oIgnore = TaskUpdate(oWBS, iPhaseId, "Phase", "IGNORE_CHILD_SUMMARY_WEIGHTAGE", 1);
                oBaton.Messages.Clear();
                Assert.True((oWBS.ManageTask(ref oIgnore, TaskOperations.Update) == ReturnCode.Success) == (iWeightage == 0), string.Join(" | ", oBaton.Messages));
                Assert.Equal(iWeightage == 0 ? new string[0] : new[] { "The child tasks of this summary task have weightages: clear them before their weightage is ignored." }, oBaton.Messages.Select(m => m.ToString()));
            }
            Assert.Equal("1", TestSession.Scalar("SELECT IGNORE_CHILD_SUMMARY_WEIGHTAGE FROM WBS_DETAILS WHERE TASK_ID = {0}::int", iPhaseId.ToString()).ToString());
        }

        /// <summary>
        /// A task that names a checklist (CHKL_TRN_HDR, put on the task directly) is not completed while the checklist is open (STATUS 0); once it is closed, CompleteTask completes it.
        /// </summary>
        [Fact]
        public void TaskWithAnOpenChecklistIsNotCompleted()
        {
            CBaton oBaton = SignedInAs(67351, out string sUser);
            int iWBSId = WBSForTasks(oBaton, sUser, 67352, 67390, "CKL");
            TestSession.Query("INSERT INTO CHKL_TRN_HDR (CHKL_TRN_ID, STATUS, DESCR) VALUES (67351, 0, 'Pre-pour checks') RETURNING CHKL_TRN_ID");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Pour", 67400, out int iTaskId), oBaton);
            // ManageTask stops at CHECKLIST #6 when it is given a checklist (see README row 24): the checklist is put on the task directly.
            TestSession.Query("UPDATE WBS_DETAILS SET CHECKLIST_ID = 67351 WHERE TASK_ID = {0}::int RETURNING TASK_ID", iTaskId.ToString());
            foreach (int iStatus in new[] { 0, 1 })
            {
                TestSession.Query("UPDATE CHKL_TRN_HDR SET STATUS = {0}::int WHERE CHKL_TRN_ID = 67351 RETURNING STATUS", iStatus.ToString());
                Assert.True((oWBS.CompleteTask(CompleteTaskInput(oWBS, iTaskId)) == ReturnCode.Success) == (iStatus == 1), string.Join(" | ", oBaton.Messages));
            }
            Assert.Contains("The checklist of the task is not closed.", oBaton.Messages.Select(m => m.ToString()));
            Assert.Equal(100, Convert.ToInt32(TestSession.Scalar("SELECT PERCENT_COMPLETED FROM WBS_DETAILS WHERE TASK_ID = {0}::int", iTaskId.ToString())));
        }

        /// <summary>
        /// ManageTask's update relates a document and a task to a task in one call, the document first: each row is taken as its own
        /// type (a task is not looked up as a document), and GetTaskDetails' RelatedItems reads both back.
        /// </summary>
        [Fact]
        public void TaskUpdateRelatesADocumentAndATaskTogether()
        {
            CBaton oBaton = SignedInAs(76400, out string sUser, true);
            int iWBSId = WBSForTasks(oBaton, sUser, 76401, 76410, "RLM");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Draw", 76420, out int iTaskId), oBaton);
            Succeeded(CreateTask(oWBS, iWBSId, "Check", 76420, out int iOtherId), oBaton);
            int iDoc = RelatedDocument(76405);
            DataSet oInput = TaskInput(oWBS, TaskOperations.Update, iTaskId);
            oInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Add(1, 0, iDoc, 0, 1, 0);
            oInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Add(1, 0, iOtherId, (int)CEnumerator.Objects.TASK, 1, 0);
            Succeeded(oWBS.ManageTask(ref oInput, TaskOperations.Update), oBaton);
            DataSet oDetails = null;
            Succeeded(oWBS.GetTaskDetails(new List<CEnumerator.Task.TaskProperties> { CEnumerator.Task.TaskProperties.RelatedItems }, ref oDetails, iTaskId), oBaton);
            Assert.Equal(new[] { iDoc, iOtherId }, oDetails.Tables["RELATED_ITEM_DETAILS"].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["OBJECT_ID"])).OrderBy(i => i != iDoc));
        }
    }
}
