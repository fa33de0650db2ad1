/*
 * Drives the defect-management service end to end against a live database through a signed-in
 * session, covering issue groups, issues, NCR groups, NCRs, their status changes, mails and
 * notices. Each test signs in under its own login id, creates a project, seeds origins,
 * categories, files or links with direct SQL, grants rights, and then calls CDefectManagement. It
 * checks the return code, the exact messages gathered on the shared baton, and the stored rows.
 * Messages pile up on the baton across calls, so tests clear them before any call whose messages
 * are asserted. Mails saved on a background task are awaited by polling the mail tables.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.DefectManagement;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Quality (jobs 46 issues, 47 NCRs): licensed Defects module, so CDefectManagement is called behind the check on a
    /// session opened as Login does once its seat is allotted.
    /// </summary>
    public class QualityTests
    {
        #region Helpers

        /// <summary>
        /// Builds a fresh baton and has CAccessControl.ManageLogin fill it from a session opened
        /// for the given login id. Every service object a test builds from this baton then shares
        /// its user and its message list.
        /// </summary>
        private static CBaton SignedIn(int iLoginId)
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            // The test stops here unless the login returns Success; bIdle is only a required ref
            // argument and is not checked.
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return oBaton;
        }

        private static string Messages(CBaton oBaton)
        {
            // Joins every message text with " | " so that an assertion failure shows all of them
            // in one string; an empty list gives an empty string.
            return string.Join(" | ", oBaton.Messages.Select(m => m.Message));
        }

        private static DataRequest By(params (string, object)[] aoProperties)
        {
            // Each (name, value) pair becomes one property of the request. The tests pass ids as
            // long, and pass a list or a JToken where the called method takes several values; for
            // example By(("ORDER_ID", 5L)) asks for order 5.
            return TestSession.Request(null, aoProperties);
        }

        private static List<Dictionary<string, object>> Rows(DataResponse oResponse, string sTable, CBaton oBaton = null)
        {
            // Fails with the missing table's name when the response, its DataList or the named
            // table is absent. When a baton is given, the message also carries its messages, so a
            // refused read shows the service's reason.
            Assert.True(oResponse != null && oResponse.DataList != null && oResponse.DataList.ContainsKey(sTable), "no " + sTable + (oBaton == null ? "" : ": " + Messages(oBaton)));
            // Turns each row, a list of fields, into a dictionary keyed by FieldName, keeping the
            // row order so that tests can compare sequences. ToDictionary throws if one row holds
            // a field name twice.
            return oResponse.DataList[sTable].Select(r => r.ToDictionary(f => f.FieldName, f => f.Value)).ToList();
        }

        /// <summary>Grants ADMIN rights on an object type (granted at the master level, read by the object-type checks).</summary>
        private static void Grant(CBaton oBaton, CEnumerator.Objects eObject, params CEnumerator.Masters.Security[] aeRights)
        {
            // Casts the object type and each right to int and grants them to ADMIN at the master
            // level through the test session.
            TestSession.GrantOnMasterItem(oBaton, (int)eObject, "ADMIN", aeRights.Select(e => (int)e).ToArray());
            // Clears whatever the grant left on the shared baton so that it cannot appear in the
            // next asserted message list.
            oBaton.Messages.Clear();
        }

        /// <summary>Grants ADMIN a right of a module (a licensed module's rights on every project).</summary>
        internal static void Grant(CBaton oBaton, CEnumerator.Modules eModule, params int[] aiRights)
        {
            // Grants at module level through CSecurity. It fetches the input schema, fills its
            // three input tables and submits them, and the grant applies to ADMIN only.
            CSecurity oSecurity = new CSecurity(ref oBaton);
            DataSet oGrant = null;
            // oGrant starts null and is filled by reference; the Rows.Add calls below need it to
            // hold the INPUT_MAIN, INPUT_USERS and INPUT_SECURITY_DETAILS tables.
            oSecurity.GetSchemaManageSecurity(CEnumerator.SecurityLevel.Module, ref oGrant);
            // Every row added here begins with the same value 1; the second column is the module,
            // the user or the right.
            oGrant.Tables["INPUT_MAIN"].Rows.Add(1, (int)eModule);
            oGrant.Tables["INPUT_USERS"].Rows.Add(1, "ADMIN");
            // One details row per right. With no rights given, the grant is sent with an empty
            // details table.
            foreach (int iRight in aiRights)
            {
                oGrant.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, iRight, 1);
            }
            // The grant must return Success; otherwise the baton's messages are shown.
            Assert.True(oSecurity.ManageSecurity(CEnumerator.SecurityLevel.Module, ref oGrant) == ReturnCode.Success, Messages(oBaton));
            // Cleared so that the grant's own messages do not leak into the caller's checks.
            oBaton.Messages.Clear();
        }

        #endregion

        /// <summary>Issue groups and issues on a project.</summary>
        [Fact]
        public void IssueGroupsAndIssuesAreRaisedReadBackProcessedAndRemoved()
        {
            // Login id 32000 is used by this test only, and the origin, category and task ids
            // below share the same range.
            CBaton oBaton = SignedIn(32000);
            // The project is made with a unique name so that reruns on the same database do not
            // collide; its order id keys every group and issue below.
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(32000, oBaton), TestSession.Unique("ISS"));
            // ON CONFLICT DO NOTHING lets the origin seed run again on a database that already
            // holds it.
            TestSession.Query("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME) VALUES (32000, 'Issue origin') ON CONFLICT DO NOTHING RETURNING ORIGIN_ID");
            // Only Create and Edit are granted here; the later removal depends on Delete being
            // missing at first.
            Grant(oBaton, CEnumerator.Objects.IssueList, CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Edit);
            CDefectManagement oDefects = new CDefectManagement(ref oBaton);
            // oGroup is kept because CreateIssueGroup writes the new ISSUE_GROUP_ID back into its
            // header, and later reads, updates and the removal use that id.
            IssueGroup oGroup = new IssueGroup { issueGroupHeader = new IssueGroupHeader { ORDER_ID = iOrderId, GROUP_NAME = "Handover issues", ORIGIN_ID = 32000 } };
            Assert.True(oDefects.CreateIssueGroup(oGroup) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oDefects.CreateIssueGroup(new IssueGroup { issueGroupHeader = new IssueGroupHeader { ORDER_ID = iOrderId, GROUP_NAME = "Snag-free rooms", ORIGIN_ID = 32000 } }) == ReturnCode.Success, Messages(oBaton));
            DataRequest oByOrder = By(("ORDER_ID", (long)iOrderId));
            // Both groups come back for the order. The expected order matches both creation order
            // and alphabetical order, so this check does not show which one the list sorts by.
            Assert.Equal(new object[] { "Handover issues", "Snag-free rooms" }, Rows(oDefects.GetIssueGroupList(oByOrder), "GROUP_HEADER", oBaton).Select(r => r["GROUP_NAME"]));
            oBaton.Messages.Clear();
            // A third group with a name already used on the same order is refused with the single
            // duplicate-name message.
            Assert.NotEqual(ReturnCode.Success, oDefects.CreateIssueGroup(new IssueGroup { issueGroupHeader = new IssueGroupHeader { ORDER_ID = iOrderId, GROUP_NAME = "Snag-free rooms", ORIGIN_ID = 32000 } }));
            Assert.Equal(new[] { "An issue group of this name already exists on the order." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // int.MaxValue stands for an order that has no project, so the group is refused before
            // any name check.
            Assert.NotEqual(ReturnCode.Success, oDefects.CreateIssueGroup(new IssueGroup { issueGroupHeader = new IssueGroupHeader { ORDER_ID = int.MaxValue, GROUP_NAME = "Nowhere", ORIGIN_ID = 32000 } }));
            Assert.Equal(new[] { "The project of the issue group does not exist." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // Details are read by group id; no baton is passed to Rows here, so a failure would
            // not show messages.
            Assert.Equal("Handover issues", Rows(oDefects.GetIssueGroupDetails(By(("ISSUE_GROUP_ID", (long)oGroup.issueGroupHeader.ISSUE_GROUP_ID))), "GROUP_HEADER")[0]["GROUP_NAME"]);
            // The rename keeps the group's id, order and origin and changes only the name.
            IssueGroup oRename = new IssueGroup { issueGroupHeader = new IssueGroupHeader { ISSUE_GROUP_ID = oGroup.issueGroupHeader.ISSUE_GROUP_ID, ORDER_ID = iOrderId, GROUP_NAME = "Handover issues east", ORIGIN_ID = 32000 } };
            Assert.True(oDefects.UpdateIssueGroup(oRename) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Handover issues east", Rows(oDefects.GetIssueGroupDetails(By(("ISSUE_GROUP_ID", (long)oGroup.issueGroupHeader.ISSUE_GROUP_ID))), "GROUP_HEADER", oBaton)[0]["GROUP_NAME"]);
            oBaton.Messages.Clear();
            // Reusing oRename with the other group's name shows that the duplicate check also
            // applies to updates, excluding the group itself.
            oRename.issueGroupHeader.GROUP_NAME = "Snag-free rooms";
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateIssueGroup(oRename));
            Assert.Equal(new[] { "An issue group of this name already exists on the order." }, oBaton.Messages.Select(m => m.Message));
            // The refused rename leaves the stored name at its last accepted value.
            Assert.Equal("Handover issues east", Rows(oDefects.GetIssueGroupDetails(By(("ISSUE_GROUP_ID", (long)oGroup.issueGroupHeader.ISSUE_GROUP_ID))), "GROUP_HEADER", oBaton)[0]["GROUP_NAME"]);
            oBaton.Messages.Clear();
            // Origin 32999 is never seeded by this test, so the update is refused for its origin
            // even though the name is unchanged.
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateIssueGroup(new IssueGroup { issueGroupHeader = new IssueGroupHeader { ISSUE_GROUP_ID = oGroup.issueGroupHeader.ISSUE_GROUP_ID, ORDER_ID = iOrderId, GROUP_NAME = "Handover issues east", ORIGIN_ID = 32999 } }));
            Assert.Equal(new[] { "The origin of the issue group does not exist." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // A resolve user added (INSERT) is written; its check reads the same number: given again, or unknown, it is refused.
            System.Func<int, IssueGroup> AddResolver = iUser => new IssueGroup { issueGroupHeader = new IssueGroupHeader { ISSUE_GROUP_ID = oGroup.issueGroupHeader.ISSUE_GROUP_ID, ORDER_ID = iOrderId, GROUP_NAME = "Handover issues east", ORIGIN_ID = 32000 },
                issueGroupResolveUsers = new List<IssueGroupResolveUser> { new IssueGroupResolveUser { USER_ID = iUser, OPERATION_ID = (int)CEnumerator.DefectManagement.IssueGroupResolveUsersOperation.INSERT } } };
            // The first INSERT of the signed-in user as a resolve user succeeds.
            Assert.True(oDefects.UpdateIssueGroup(AddResolver(oBaton.iUserId)) == ReturnCode.Success, Messages(oBaton));
            // The same user added again is refused, because the check counts the resolve user
            // already stored.
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateIssueGroup(AddResolver(oBaton.iUserId)));
            Assert.Equal(new[] { "A resolve user added to the issue group is one already." }, oBaton.Messages.Select(m => m.Message));
            // int.MaxValue is an unknown user and is refused too; its message is not checked,
            // because the earlier message is still on the baton.
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateIssueGroup(AddResolver(int.MaxValue)));
            // Only the first add wrote a row: a count of 1 shows that neither refused call wrote
            // anything.
            Assert.Equal(1L, System.Convert.ToInt64(TestSession.Scalar("SELECT COUNT(*) FROM ISSUE_GROUP_RESOLVE_USERS WHERE ISSUE_GROUP_ID = {0}", oGroup.issueGroupHeader.ISSUE_GROUP_ID.ToString())));
            oBaton.Messages.Clear();

            // RemoveIssueGroup asks the issue list's Delete right (IssueList TASK_MAKE on the group, as a snag or NCR group's removal asks Delete):
            // refused without it, both groups stay; with it, the group goes.
            Assert.NotEqual(ReturnCode.Success, oDefects.RemoveIssueGroup(oGroup));
            // Only the start of the rights message is matched, so the object's wording after it
            // may vary.
            Assert.Contains(oBaton.Messages, m => m.Message.StartsWith("You have not been given"));
            // After the refusal both groups still exist.
            Assert.Equal(2, Rows(oDefects.GetIssueGroupList(oByOrder), "GROUP_HEADER", oBaton).Count);
            // Create and Edit are granted again alongside Delete, so the removal below can pass
            // the rights check.
            Grant(oBaton, CEnumerator.Objects.IssueList, CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Edit, CEnumerator.Masters.Security.Delete);
            Assert.True(oDefects.RemoveIssueGroup(oGroup) == ReturnCode.Success, Messages(oBaton));
            // Only the other group remains, which shows that the removal took the right group.
            Assert.Equal(new object[] { "Snag-free rooms" }, Rows(oDefects.GetIssueGroupList(oByOrder), "GROUP_HEADER", oBaton).Select(r => r["GROUP_NAME"]));

            // Issues need the ISS module's CREATE right, which is granted apart from the
            // issue-list object rights used for groups.
            Grant(oBaton, CEnumerator.Modules.ISS, (int)CEnumerator.IssueList.Security.CREATE);
            // An issue's category is of DefectType.Defect, as ValidateCreateIssue reads it; ValidateUpdateIssue read it as MasterType.CATEGORY, 2.
            TestSession.Query("INSERT INTO DEFECT_CATEGORY_MASTER (DEFECT_CATEGORY_ID, CATEGORY_CODE, DEFECT_TYPE) VALUES (32000, 'ISS-CAT', {0}) ON CONFLICT DO NOTHING RETURNING DEFECT_CATEGORY_ID", ((int)CEnumerator.DefectManagement.DefectType.Defect).ToString());
            // The issue names the order, a reference, a description, the seeded origin and the
            // seeded category, but no approver, target date or users, so it is saved as a draft.
            IssueList oIssue = new IssueList { issueHeader = new IssueHeader { ORDER_ID = iOrderId, ISSUE_REF_NO = "IS-1", ISSUE_DESCRIPTION = "Door sticks", ORIGIN_ID = 32000, DEFECT_CATEGORY_ID = 32000 } };
            Assert.True(oDefects.CreateIssue(oIssue) == ReturnCode.Success, Messages(oBaton));
            // Asking for the history property alone returns exactly one history row for a newly
            // created issue.
            Assert.Single(Rows(oDefects.GetIssueDetails(By(("ISSUE_ID", (long)oIssue.issueHeader.ISSUE_ID), ("ISSUE_PROPERTIES", (long)CEnumerator.PropIssueRelatedDetail.IssueHistory))), "ISSUE_HISTORY", oBaton));
            // ISSUE_PROPERTIES 0 asks for the header only.
            Assert.Equal("Door sticks", Rows(oDefects.GetIssueDetails(By(("ISSUE_ID", (long)oIssue.issueHeader.ISSUE_ID), ("ISSUE_PROPERTIES", 0L))), "ISSUE_HEADER")[0]["ISSUE_DESCRIPTION"]);
            Assert.Equal("Door sticks", Assert.Single(Rows(oDefects.GetIssueList(oByOrder), "ISSUE_LIST", oBaton))["ISSUE_DESCRIPTION"]);
            // The task link is written directly with task id 32000, so the Tasks section has a row
            // without a real task being built.
            TestSession.Query("INSERT INTO ISSUE_TASKS (ISSUE_ID, TASK_ID) VALUES ({0}, 32000) RETURNING TASK_ID", oIssue.issueHeader.ISSUE_ID.ToString());
            // A list of property values asks for several sections in one response; each section
            // comes back as its own table.
            DataResponse oSections = oDefects.GetIssueDetails(By(("ISSUE_ID", (long)oIssue.issueHeader.ISSUE_ID), ("ISSUE_PROPERTIES", new List<int> { (int)CEnumerator.PropIssueRelatedDetail.Images, (int)CEnumerator.PropIssueRelatedDetail.Files, (int)CEnumerator.PropIssueRelatedDetail.Tasks })));
            // No images or files were attached, so those tables are present but empty.
            Assert.Empty(Rows(oSections, "IMAGES", oBaton));
            Assert.Empty(Rows(oSections, "FILES", oBaton));
            Assert.Equal(32000, System.Convert.ToInt32(Assert.Single(Rows(oSections, "TASKS", oBaton))["TASK_ID"]));
            // The order has one issue, so the status count holds a single status row with a count
            // of 1.
            Assert.Equal(1L, System.Convert.ToInt64(Assert.Single(Rows(oDefects.GetIssueListStatusCount(oByOrder), "ISSUE_STATUS", oBaton))["STATUS_COUNT"]));
            // The origin-wise count names the seeded origin, which shows that it is joined to the
            // ORIGIN table.
            Assert.Equal("Issue origin", Assert.Single(Rows(oDefects.GetOriginWiseIssueStatusCount(oByOrder), "ISSUE_STATUS", oBaton))["ORIGIN_NAME"]);

            oBaton.Messages.Clear();
            // The update sends only the id, the new description and the category; the category
            // must still be an issue's.
            Assert.True(oDefects.UpdateIssue(new IssueList { issueHeader = new IssueHeader { ISSUE_ID = oIssue.issueHeader.ISSUE_ID, ISSUE_DESCRIPTION = "Door sticks at the frame", DEFECT_CATEGORY_ID = 32000 } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Door sticks at the frame", Rows(oDefects.GetIssueDetails(By(("ISSUE_ID", (long)oIssue.issueHeader.ISSUE_ID), ("ISSUE_PROPERTIES", 0L))), "ISSUE_HEADER", oBaton)[0]["ISSUE_DESCRIPTION"]);
            // Two resolve users taken off at once (OPERATION_ID 4, which UpdateIssue deletes) are refused; the check read deletes as 2.
            oBaton.Messages.Clear();
            // A second user is inserted straight into USER_MSTR under a unique login name, and its
            // generated id is returned.
            int iOther = System.Convert.ToInt32(TestSession.Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ({0}, 'Issue resolver') RETURNING USER_ID", TestSession.Unique("ISR")));
            // Both removals use OPERATION_ID 4, and two at once are refused as a single rule
            // breach.
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateIssue(new IssueList { issueHeader = new IssueHeader { ISSUE_ID = oIssue.issueHeader.ISSUE_ID, ISSUE_DESCRIPTION = "Door sticks at the frame", DEFECT_CATEGORY_ID = 32000 },
                issueResolveUsers = new List<IssueResolveUser> { new IssueResolveUser { USER_ID = oBaton.iUserId, OPERATION_ID = 4 }, new IssueResolveUser { USER_ID = iOther, OPERATION_ID = 4 } } }));
            Assert.Equal(new[] { "Only one resolve user of the issue can be taken off at a time." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // Issue id -1 does not exist, so the update is refused before any field check.
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateIssue(new IssueList { issueHeader = new IssueHeader { ISSUE_ID = -1, ISSUE_DESCRIPTION = "Nowhere" } }));
            Assert.Equal(new[] { "The issue does not exist." }, oBaton.Messages.Select(m => m.Message));
            // A snag's category is not an issue's: refused with its message (DEFECTS 22 had no text).
            TestSession.Query("INSERT INTO DEFECT_CATEGORY_MASTER (DEFECT_CATEGORY_ID, CATEGORY_CODE, DEFECT_TYPE) VALUES (32001, 'SNG-CAT', {0}) ON CONFLICT DO NOTHING RETURNING DEFECT_CATEGORY_ID", ((int)CEnumerator.DefectManagement.DefectType.Snag).ToString());
            oBaton.Messages.Clear();
            // The category row exists, yet the message says it does not: the lookup is made within
            // the issue's category type, so a snag category is not found.
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateIssue(new IssueList { issueHeader = new IssueHeader { ISSUE_ID = oIssue.issueHeader.ISSUE_ID, ISSUE_DESCRIPTION = "Door sticks", DEFECT_CATEGORY_ID = 32001 } }));
            Assert.Equal(new[] { "The defect category of the issue does not exist." }, oBaton.Messages.Select(m => m.Message));

            // The second issue's parent task is a task of the order's WBS (DEFECTMANAGEMENT #2@CDefectManagement.ValidateCreateIssue); one that is not is refused.
            int iParentTask = PlanningTests.TaskOfTheOrder(oBaton, iOrderId, 32006, 32005, 32010, "Glazing");
            oBaton.Messages.Clear();
            // A parent task id of int.MaxValue is no task of the order; Contains is used because
            // other messages may come with the refusal.
            Assert.NotEqual(ReturnCode.Success, oDefects.CreateIssue(new IssueList { issueHeader = new IssueHeader { ORDER_ID = iOrderId, ISSUE_REF_NO = "IS-9", ISSUE_DESCRIPTION = "Loose handle", ORIGIN_ID = 32000, PARENT_TASK_ID = int.MaxValue } }));
            Assert.Contains("The parent task of the issue is not a task of the order.", oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // This issue names a real parent task of the order and has no category.
            IssueList oSecond = new IssueList { issueHeader = new IssueHeader { ORDER_ID = iOrderId, ISSUE_REF_NO = "IS-2", ISSUE_DESCRIPTION = "Scratched glass", ORIGIN_ID = 32000, PARENT_TASK_ID = iParentTask } };
            Assert.True(oDefects.CreateIssue(oSecond) == ReturnCode.Success, Messages(oBaton));
            // The stored PARENT_TASK_ID reads back as the task given.
            Assert.Equal(iParentTask, System.Convert.ToInt32(Rows(oDefects.GetIssueDetails(By(("ISSUE_ID", (long)oSecond.issueHeader.ISSUE_ID), ("ISSUE_PROPERTIES", 0L))), "ISSUE_HEADER", oBaton)[0]["PARENT_TASK_ID"]));
            // The object's name comes from whichever of its enum names Enum.GetName gives ("issuelist", "issue list", "issues").
            Assert.Matches("^The issue(s| ?list) has no custom properties: no genealogy entry holds them.$", oBaton.Messages[0].Message);
            // The last message says the issue is a draft, because it has no approver, target date
            // or users.
            Assert.Equal("The issue is saved as a draft: it opens once it has an approver, a target date, resolve users and closure users.", oBaton.Messages.Select(m => m.Message).Last());
            oBaton.Messages.Clear();
            // The reference IS-2 is already used on the order, so only the first message is
            // checked.
            Assert.NotEqual(ReturnCode.Success, oDefects.CreateIssue(new IssueList { issueHeader = new IssueHeader { ORDER_ID = iOrderId, ISSUE_REF_NO = "IS-2", ISSUE_DESCRIPTION = "Cracked tile" } }));
            Assert.Equal("An issue with this reference number already exists on the order.", oBaton.Messages[0].Message);
            oBaton.Messages.Clear();
            // NotifyIssue takes its ids as a JToken array; the draft issue is neither submitted
            // nor approved, so it is refused.
            oDefects.NotifyIssue(By(("ISSUE_ID", Newtonsoft.Json.Linq.JToken.FromObject(new List<long> { (long)oSecond.issueHeader.ISSUE_ID }))));
            Assert.Equal(new[] { "Only submitted or approved issues can be notified." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // A status change for issue -1 is refused as a missing issue before any status rule
            // applies.
            Assert.NotEqual(ReturnCode.Success, oDefects.ProcessIssue(new IssueProcessLog { issueProcessHeader = new IssueProcessHeader { ISSUE_ID = -1, ISSUE_STATUS = (int)CEnumerator.Issue.IssueStatus.Approved } }));
            Assert.Equal(new[] { "The issue does not exist." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // With only an unknown id in the request nothing is notified, and the message covers
            // both an absent issue and an issue with no one to tell.
            oDefects.NotifyIssue(By(("ISSUE_ID", Newtonsoft.Json.Linq.JToken.FromObject(new List<long> { -1 }))));
            Assert.Equal(new[] { "No issue of the request was notified: none of them exists, or none has an approver or users to tell." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // The first issue is removed by id alone.
            Assert.True(oDefects.RemoveIssue(new IssueList { issueHeader = new IssueHeader { ISSUE_ID = oIssue.issueHeader.ISSUE_ID } }) == ReturnCode.Success, Messages(oBaton));
            // The second issue is the only one left on the order.
            Assert.Equal("Scratched glass", Assert.Single(Rows(oDefects.GetIssueList(oByOrder), "ISSUE_LIST", oBaton))["ISSUE_DESCRIPTION"]);
            // Its process log rows go with it, leaving no log rows for the removed id.
            Assert.Equal(0L, System.Convert.ToInt64(TestSession.Scalar("SELECT COUNT(*) FROM ISSUE_PROCESS_LOG WHERE ISSUE_ID = {0}", oIssue.issueHeader.ISSUE_ID.ToString())));
            oBaton.Messages.Clear();
            // Removing the same id again is refused because the issue no longer exists.
            Assert.NotEqual(ReturnCode.Success, oDefects.RemoveIssue(new IssueList { issueHeader = new IssueHeader { ISSUE_ID = oIssue.issueHeader.ISSUE_ID } }));
            Assert.Equal(new[] { "The issue does not exist." }, oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>An image uploaded with a new issue is read back once, as a before-correction image (not as a step's).</summary>
        [Fact]
        public void AnImageUploadedWithANewIssueIsReadBackOnceAsBeforeCorrection()
        {
            // Login id 32150 and its origin are used by this test only.
            CBaton oBaton = SignedIn(32150);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(32150, oBaton), TestSession.Unique("ISI"));
            TestSession.Query("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME) VALUES (32150, 'Issue image origin') ON CONFLICT DO NOTHING RETURNING ORIGIN_ID");
            // The module's CREATE right is granted before the service is built, so the create
            // below passes the rights check.
            Grant(oBaton, CEnumerator.Modules.ISS, (int)CEnumerator.IssueList.Security.CREATE);
            CDefectManagement oDefects = new CDefectManagement(ref oBaton);
            // The image is given only as a temporary file URL and an original name; CreateIssue
            // stores it with the issue.
            IssueList oIssue = new IssueList { issueHeader = new IssueHeader { ORDER_ID = iOrderId, ISSUE_REF_NO = "IS-I1", ISSUE_DESCRIPTION = "Cracked pane", ORIGIN_ID = 32150 },
                issueImages = new List<IssueImage> { new IssueImage { ORIGINAL_FILE_NAME = "pane.jpg", TEMP_FILE_URL = DocumentTests.TempFile(new CDocument(ref oBaton), "pane") } } };
            Assert.True(oDefects.CreateIssue(oIssue) == ReturnCode.Success, Messages(oBaton));
            DataResponse oImages = oDefects.GetIssueDetails(By(("ISSUE_ID", (long)oIssue.issueHeader.ISSUE_ID), ("ISSUE_PROPERTIES", new List<int> { (int)CEnumerator.PropIssueRelatedDetail.Images })));
            // Exactly one image row comes back, of type BeforeCorrection, so the image is stored
            // once and not also as a step's image.
            Assert.Equal((int)CEnumerator.Document.IssueImageType.BeforeCorrection, System.Convert.ToInt32(Assert.Single(Rows(oImages, "IMAGES", oBaton))["IMAGE_TYPE"]));
        }

        /// <summary>NCR groups and NCRs (quality) on a project.</summary>
        [Fact]
        public void NCRGroupsAndNCRsAreRaisedReadBackProcessedAndRemoved()
        {
            // Login id 32100 and its origin are used by this test only.
            CBaton oBaton = SignedIn(32100);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(32100, oBaton), TestSession.Unique("NCR"));
            TestSession.Query("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME) VALUES (32100, 'NCR origin') ON CONFLICT DO NOTHING RETURNING ORIGIN_ID");
            // NCR rights are granted on the NCRQuality object type, at first without Delete, so
            // the first group removal is refused.
            Grant(oBaton, CEnumerator.Objects.NCRQuality, CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Edit);
            CDefectManagement oDefects = new CDefectManagement(ref oBaton);
            // Every group and NCR here is of the quality type; uniqueness checks take the type
            // into account along with the name.
            int iQuality = (int)CEnumerator.DefectManagement.NCRType.QUALITY;
            // CreateNCRGroup writes NCR_GROUP_ID back into oGroup's header for the later reads,
            // rename and removal.
            NCRGroup oGroup = new NCRGroup { nCRGroupHeader = new NCRGroupHeader { ORDER_ID = iOrderId, NCR_TYPE_ID = iQuality, GROUP_NAME = "Concrete works", ORIGIN_ID = 32100 } };
            Assert.True(oDefects.CreateNCRGroup(oGroup) == ReturnCode.Success, Messages(oBaton));
            DataRequest oByOrder = By(("ORDER_ID", (long)iOrderId));
            Assert.True(oDefects.CreateNCRGroup(new NCRGroup { nCRGroupHeader = new NCRGroupHeader { ORDER_ID = iOrderId, NCR_TYPE_ID = iQuality, GROUP_NAME = "Steel works", ORIGIN_ID = 32100 } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new object[] { "Concrete works", "Steel works" }, Rows(oDefects.GetNCRGroupList(oByOrder), "GROUP_HEADER", oBaton).Select(r => r["GROUP_NAME"]));
            oBaton.Messages.Clear();
            // The same name and type on the same order is refused.
            Assert.NotEqual(ReturnCode.Success, oDefects.CreateNCRGroup(new NCRGroup { nCRGroupHeader = new NCRGroupHeader { ORDER_ID = iOrderId, NCR_TYPE_ID = iQuality, GROUP_NAME = "Steel works", ORIGIN_ID = 32100 } }));
            Assert.Equal(new[] { "An NCR group of this name and type already exists on the order." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            Assert.Equal("Concrete works", Rows(oDefects.GetNCRGroupDetails(By(("NCR_GROUP_ID", (long)oGroup.nCRGroupHeader.NCR_GROUP_ID))), "GROUP_HEADER", oBaton)[0]["GROUP_NAME"]);
            // The rename keeps the id, order, type and origin.
            NCRGroup oRename = new NCRGroup { nCRGroupHeader = new NCRGroupHeader { NCR_GROUP_ID = oGroup.nCRGroupHeader.NCR_GROUP_ID, ORDER_ID = iOrderId, NCR_TYPE_ID = iQuality, GROUP_NAME = "Concrete works east", ORIGIN_ID = 32100 } };
            Assert.True(oDefects.UpdateNCRGroup(oRename) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Concrete works east", Rows(oDefects.GetNCRGroupDetails(By(("NCR_GROUP_ID", (long)oGroup.nCRGroupHeader.NCR_GROUP_ID))), "GROUP_HEADER", oBaton)[0]["GROUP_NAME"]);
            oBaton.Messages.Clear();
            // Renaming onto the other group's name is refused just as creation is.
            oRename.nCRGroupHeader.GROUP_NAME = "Steel works";
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateNCRGroup(oRename));
            Assert.Equal(new[] { "An NCR group of this name and type already exists on the order." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // A resolve user added (Added) is written; its check reads the same number: given again, it is refused.
            System.Func<NCRGroup> AddResolver = () => new NCRGroup { nCRGroupHeader = new NCRGroupHeader { NCR_GROUP_ID = oGroup.nCRGroupHeader.NCR_GROUP_ID, ORDER_ID = iOrderId, NCR_TYPE_ID = iQuality, GROUP_NAME = "Concrete works east", ORIGIN_ID = 32100 },
                nCRGroupResolveUsers = new List<NCRGroupResolveUser> { new NCRGroupResolveUser { USER_ID = oBaton.iUserId, OPERATION_ID = (int)CEnumerator.DataModel.Operation.Added } } };
            // The first Added resolve user is accepted.
            Assert.True(oDefects.UpdateNCRGroup(AddResolver()) == ReturnCode.Success, Messages(oBaton));
            // Adding the same user again is refused, because the check finds the stored resolve
            // user.
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateNCRGroup(AddResolver()));
            Assert.Equal(new[] { "A resolve user added to the NCR group is one already." }, oBaton.Messages.Select(m => m.Message));
            // One stored row shows that the refused add wrote nothing.
            Assert.Equal(1L, System.Convert.ToInt64(TestSession.Scalar("SELECT COUNT(*) FROM NCR_GROUP_RESOLVE_USERS WHERE NCR_GROUP_ID = {0}", oGroup.nCRGroupHeader.NCR_GROUP_ID.ToString())));
            oBaton.Messages.Clear();

            // The removal asks the Delete right on NCR objects: refused without it (the group stays), removed with it.
            Assert.NotEqual(ReturnCode.Success, oDefects.RemoveNCRGroup(oGroup));
            // The exact message names the object type in lower case, as the service builds it.
            Assert.Equal(new[] { "You have not been given the right to delete on ncrquality objects." }, oBaton.Messages.Select(m => m.Message));
            // Both groups stay after the refused removal.
            Assert.Equal(2, Rows(oDefects.GetNCRGroupList(oByOrder), "GROUP_HEADER", oBaton).Count);
            // Delete is now granted with Create and Edit, so the removal can go through.
            Grant(oBaton, CEnumerator.Objects.NCRQuality, CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Edit, CEnumerator.Masters.Security.Delete);
            Assert.True(oDefects.RemoveNCRGroup(oGroup) == ReturnCode.Success, Messages(oBaton));
            // Only the second group remains.
            Assert.Equal("Steel works", Assert.Single(Rows(oDefects.GetNCRGroupList(oByOrder), "GROUP_HEADER", oBaton))["GROUP_NAME"]);

            // Picks a file id one above the highest stored id, but never below 63300: on an empty
            // table it gives 63300, and with a highest id of 70000 it gives 70001.
            int iFile = System.Convert.ToInt32(TestSession.Scalar("INSERT INTO FILE_INDEX (FILE_ID, ORIGINAL_F_NAME) SELECT greatest(coalesce(max(FILE_ID), 0) + 1, 63300), 'slab.jpg' FROM FILE_INDEX RETURNING FILE_ID"));
            // iFile is above every stored id, so iFile + 1 was also free when read; it is used for
            // the PDF.
            TestSession.Query("INSERT INTO FILE_INDEX (FILE_ID, ORIGINAL_F_NAME) VALUES ({0}, 'pour-record.pdf') RETURNING FILE_ID", (iFile + 1).ToString());
            // A quality NCR's category is of DefectType.QUALITY_DEFECT, as ValidateUpdateNCR reads it; ValidateCreateNCR read it as DefectTypeForNCRType.QUALITY, 1.
            TestSession.Query("INSERT INTO DEFECT_CATEGORY_MASTER (DEFECT_CATEGORY_ID, CATEGORY_CODE, DEFECT_TYPE) VALUES (32100, 'NCR-CAT', {0}) ON CONFLICT DO NOTHING RETURNING DEFECT_CATEGORY_ID", ((int)CEnumerator.DefectManagement.DefectType.QUALITY_DEFECT).ToString());
            // The image and the file are linked by FILE_ID to the rows just inserted; the NCR
            // names no approver, target date or users.
            NCRList oNCR = new NCRList { nCRHeader = new NCRHeader { ORDER_ID = iOrderId, NCR_TYPE_ID = iQuality, NCR_REF_NO = "NCR-1", NCR_DESCRIPTION = "Honeycombing in slab", ORIGIN_ID = 32100, DEFECT_CATEGORY_ID = 32100 },
                nCRImages = new List<NCRImage> { new NCRImage { FILE_ID = iFile } }, nCRFiles = new List<NCRFile> { new NCRFile { FILE_ID = iFile + 1 } } };
            // An NCR without an approver and users is created but returns NCRReview, not Success;
            // the NCR made later with all of them returns Success.
            Assert.True(oDefects.CreateNCR(oNCR) == ReturnCode.NCRReview, Messages(oBaton));
            // The task link is written directly so that the Tasks section has a row.
            TestSession.Query("INSERT INTO NCR_TASKS (NCR_ID, TASK_ID) VALUES ({0}, 32100) RETURNING TASK_ID", oNCR.nCRHeader.NCR_ID.ToString());
            // The three sections are asked for together by their NCRHMTables values.
            DataResponse oSections = oDefects.GetNCRDetails(By(("NCR_ID", (long)oNCR.nCRHeader.NCR_ID), ("NCR_PROPERTIES", new List<int> { (int)CEnumerator.NCRHMTables.IMAGES, (int)CEnumerator.NCRHMTables.FILES, (int)CEnumerator.NCRHMTables.TASKS })));
            // The image is the NCR's (type 1) and, as CreateNCR queues it for the status change it writes, that change's too (type 2).
            Assert.Equal(new object[] { "slab.jpg", "slab.jpg" }, Rows(oSections, "IMAGES", oBaton).Select(r => r["ORIGINAL_F_NAME"]));
            // The PDF comes back once in the FILES section, found through the linked FILE_INDEX
            // row.
            Assert.Equal("pour-record.pdf", Assert.Single(Rows(oSections, "FILES", oBaton))["ORIGINAL_F_NAME"]);
            Assert.Equal(32100, System.Convert.ToInt32(Assert.Single(Rows(oSections, "TASKS", oBaton))["TASK_ID"]));
            Assert.Equal("Honeycombing in slab", Rows(oDefects.GetNCRDetails(By(("NCR_ID", (long)oNCR.nCRHeader.NCR_ID), ("NCR_PROPERTIES", 0L))), "NCR_HEADER", oBaton)[0]["NCR_DESCRIPTION"]);
            // The NCR list is filtered by both the order and the NCR type.
            Assert.Equal("Honeycombing in slab", Assert.Single(Rows(oDefects.GetNCRList(By(("ORDER_ID", (long)iOrderId), ("NCR_TYPE", (long)iQuality))), "NCR_LIST", oBaton))["NCR_DESCRIPTION"]);
            // With one NCR on the order, the status count is a single row with a count of 1.
            Assert.Equal(1L, System.Convert.ToInt64(Assert.Single(Rows(oDefects.GetNCRListStatusCount(oByOrder), "NCR_STATUS", oBaton))["STATUS_COUNT"]));
            Assert.Equal("NCR origin", Assert.Single(Rows(oDefects.GetOriginWiseNCRStatusCount(oByOrder), "NCR_STATUS", oBaton))["ORIGIN_NAME"]);

            oBaton.Messages.Clear();
            // The description changes while the category stays the quality category.
            Assert.True(oDefects.UpdateNCR(new NCRList { nCRHeader = new NCRHeader { NCR_ID = oNCR.nCRHeader.NCR_ID, NCR_DESCRIPTION = "Honeycombing in slab edge", DEFECT_CATEGORY_ID = 32100 } }) == ReturnCode.Success, Messages(oBaton));
            oBaton.Messages.Clear();
            // An empty description is refused with its one message.
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateNCR(new NCRList { nCRHeader = new NCRHeader { NCR_ID = oNCR.nCRHeader.NCR_ID, NCR_DESCRIPTION = "" } }));
            Assert.Equal(new[] { "Give the description of the NCR." }, oBaton.Messages.Select(m => m.Message));
            // An NCR whose custom properties its check refuses is not written.
            oBaton.Messages.Clear();
            // The custom property names a field that does not exist, so its check refuses the
            // whole NCR.
            Assert.NotEqual(ReturnCode.Success, oDefects.CreateNCR(new NCRList { PROCESS_ID = 1, nCRHeader = new NCRHeader { ORDER_ID = iOrderId, NCR_TYPE_ID = iQuality, NCR_REF_NO = "NCR-3", NCR_DESCRIPTION = "Spalled corner", ORIGIN_ID = 32100 },
                customProperty = new List<CustomPropertyDetails> { new CustomPropertyDetails { CHAR_FIELD = "NO_SUCH_FIELD", CHAR_VALUE = "x" } } }));
            // The check is made on NCR_HDR directly: no header was written for NCR-3.
            Assert.True(0L == System.Convert.ToInt64(TestSession.Scalar("SELECT COUNT(*) FROM NCR_HDR WHERE NCR_REF_NO = 'NCR-3' AND ORDER_ID = {0}", iOrderId.ToString())), Messages(oBaton));
            // An issue's category is not a quality NCR's: refused with its message (NCR 3 had no text).
            TestSession.Query("INSERT INTO DEFECT_CATEGORY_MASTER (DEFECT_CATEGORY_ID, CATEGORY_CODE, DEFECT_TYPE) VALUES (32101, 'ISS-CAT', {0}) ON CONFLICT DO NOTHING RETURNING DEFECT_CATEGORY_ID", ((int)CEnumerator.DefectManagement.DefectType.Defect).ToString());
            oBaton.Messages.Clear();
            // Contains is used because the refusal may bring other messages along with the
            // category one.
            Assert.NotEqual(ReturnCode.Success, oDefects.CreateNCR(new NCRList { PROCESS_ID = 1, nCRHeader = new NCRHeader { ORDER_ID = iOrderId, NCR_TYPE_ID = iQuality, NCR_REF_NO = "NCR-4", NCR_DESCRIPTION = "Spalled corner", ORIGIN_ID = 32100, DEFECT_CATEGORY_ID = 32101 } }));
            Assert.Contains("The defect category of the NCR does not exist.", oBaton.Messages.Select(m => m.Message));
            // An NCR's parent task must be a task of the order's WBS (ECHARTS #2@CDefectManagement.ValidateCreateNCR): one that is not is refused, one that is is read back.
            oBaton.Messages.Clear();
            // A parent task of int.MaxValue is no task of the order.
            Assert.NotEqual(ReturnCode.Success, oDefects.CreateNCR(new NCRList { PROCESS_ID = 1, nCRHeader = new NCRHeader { ORDER_ID = iOrderId, NCR_TYPE_ID = iQuality, NCR_REF_NO = "NCR-5", NCR_DESCRIPTION = "Cold joint", ORIGIN_ID = 32100, DEFECT_CATEGORY_ID = 32100, PARENT_TASK_ID = int.MaxValue } }));
            // The refused NCR left no header row behind.
            Assert.Equal(0L, System.Convert.ToInt64(TestSession.Scalar("SELECT COUNT(*) FROM NCR_HDR WHERE NCR_REF_NO = 'NCR-5' AND ORDER_ID = {0}", iOrderId.ToString())));
            Assert.Contains("The parent task of the NCR is not a task of its order.", oBaton.Messages.Select(m => m.Message));
            // Returns the id of a task of this order named Slab pour, built by the planning
            // helper.
            int iParentTask = PlanningTests.TaskOfTheOrder(oBaton, iOrderId, 32106, 32107, 32110, "Slab pour");
            NCRList oChild = new NCRList { PROCESS_ID = 1, nCRHeader = new NCRHeader { ORDER_ID = iOrderId, NCR_TYPE_ID = iQuality, NCR_REF_NO = "NCR-5", NCR_DESCRIPTION = "Cold joint", ORIGIN_ID = 32100, DEFECT_CATEGORY_ID = 32100, PARENT_TASK_ID = iParentTask } };
            // With a valid parent task the NCR is created, and again returns NCRReview because it
            // has no approver.
            Assert.True(oDefects.CreateNCR(oChild) == ReturnCode.NCRReview, Messages(oBaton));
            Assert.Equal(iParentTask, System.Convert.ToInt32(Rows(oDefects.GetNCRDetails(By(("NCR_ID", (long)oChild.nCRHeader.NCR_ID), ("NCR_PROPERTIES", 0L))), "NCR_HEADER", oBaton)[0]["PARENT_TASK_ID"]));
            // The child NCR is removed; NCR-1 below must be untouched by that.
            Assert.True(oDefects.RemoveNCR(new NCRList { nCRHeader = new NCRHeader { NCR_ID = oChild.nCRHeader.NCR_ID } }) == ReturnCode.Success, Messages(oBaton));
            // NCR-1 keeps the description set by its earlier update.
            Assert.Equal("Honeycombing in slab edge", Rows(oDefects.GetNCRDetails(By(("NCR_ID", (long)oNCR.nCRHeader.NCR_ID), ("NCR_PROPERTIES", 0L))), "NCR_HEADER", oBaton)[0]["NCR_DESCRIPTION"]);
            oBaton.Messages.Clear();
            // NCR-1 names no approver, so moving it to status 2 is refused with the approver rule.
            Assert.NotEqual(ReturnCode.Success, oDefects.ProcessNCR(new NCRProcessLog { nCRProcessHeader = new NCRProcessHeader { NCR_ID = oNCR.nCRHeader.NCR_ID, NCR_STATUS = 2 } }));
            Assert.Equal(new[] { "Only the approver of the NCR may take it on from here." }, oBaton.Messages.Select(m => m.Message));

            oBaton.Messages.Clear();
            // This NCR names the signed-in user as approver, resolve user and closure user and
            // gives a target date a week ahead, so it is not held for review.
            NCRList oOpen = new NCRList { nCRHeader = new NCRHeader { ORDER_ID = iOrderId, NCR_TYPE_ID = iQuality, NCR_REF_NO = "NCR-2", NCR_DESCRIPTION = "Rebar cover short", ORIGIN_ID = 32100, APPROVER = oBaton.iUserId, TARGET_DATE = System.DateTime.Today.AddDays(7) },
                nCRResolveUsers = new List<NCRResolveUser> { new NCRResolveUser { USER_ID = oBaton.iUserId } }, nCRClosureUsers = new List<NCRClosureUser> { new NCRClosureUser { USER_ID = oBaton.iUserId } } };
            Assert.True(oDefects.CreateNCR(oOpen) == ReturnCode.Success, Messages(oBaton));
            DataRequest oOpenId = By(("NCR_ID", (long)oOpen.nCRHeader.NCR_ID), ("NCR_PROPERTIES", 0L));
            // Created complete, it starts at status 2.
            Assert.Equal(2, System.Convert.ToInt32(Rows(oDefects.GetNCRDetails(oOpenId), "NCR_HEADER", oBaton)[0]["NCR_STATUS"]));
            // Moving it to status 6 with a comment succeeds for its approver.
            Assert.True(oDefects.ProcessNCR(new NCRProcessLog { nCRProcessHeader = new NCRProcessHeader { NCR_ID = oOpen.nCRHeader.NCR_ID, NCR_STATUS = 6, COMMENTS = "Raised in error" } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(6, System.Convert.ToInt32(Rows(oDefects.GetNCRDetails(oOpenId), "NCR_HEADER", oBaton)[0]["NCR_STATUS"]));
            // The history's first row carries the comment of the change just made.
            Assert.Equal("Raised in error", Rows(oDefects.GetNCRDetails(By(("NCR_ID", (long)oOpen.nCRHeader.NCR_ID), ("NCR_PROPERTIES", (long)CEnumerator.NCRHMTables.HISTORY))), "NCR_HISTORY", oBaton)[0]["COMMENTS"]);

            // The NCR at status 6 can be removed.
            Assert.True(oDefects.RemoveNCR(new NCRList { nCRHeader = new NCRHeader { NCR_ID = oOpen.nCRHeader.NCR_ID } }) == ReturnCode.Success, Messages(oBaton));
            // NCR-1 is the only NCR of the type left on the order.
            Assert.Equal("NCR-1", Assert.Single(Rows(oDefects.GetNCRList(By(("ORDER_ID", (long)iOrderId), ("NCR_TYPE", (long)iQuality))), "NCR_LIST", oBaton))["NCR_REF_NO"]);
            // The removed NCR's process log rows are gone too.
            Assert.Equal(0L, System.Convert.ToInt64(TestSession.Scalar("SELECT COUNT(*) FROM NCR_PROCESS_LOG WHERE NCR_ID = {0}", oOpen.nCRHeader.NCR_ID.ToString())));
            // Its creation, status changes and removal are all logged under the NCR's object type (71, as CreateNCR logs it).
            System.Func<DataRequest, string[]> fnLog = oLog => Rows(oDefects.GetLogOperation(oLog), "LOG_OPERATION", oBaton).Select(r => r["LOG_DESCRIPTION"].ToString()).Where(d => d.StartsWith("NonConformance Quality '")).ToArray();
            string[] asLog = fnLog(By(("OBJECT_ID", (long)oOpen.nCRHeader.NCR_ID)));
            Assert.Contains("NonConformance Quality 'Rebar cover short' has been removed.", asLog);
            // Filtering by the object type as well returns the same entries, so every prefixed
            // entry for this id is logged under that type.
            Assert.Equal(asLog, fnLog(By(("OBJECT_ID", (long)oOpen.nCRHeader.NCR_ID), ("OBJECT_TYPE", 71L))));
            oBaton.Messages.Clear();
            // A second removal of the same id is refused.
            Assert.NotEqual(ReturnCode.Success, oDefects.RemoveNCR(new NCRList { nCRHeader = new NCRHeader { NCR_ID = oOpen.nCRHeader.NCR_ID } }));
            Assert.Equal(new[] { "The NCR does not exist." }, oBaton.Messages.Select(m => m.Message));
            // NCR-1 is still pending (created, 1) and names no approver: its creator removes it.
            oBaton.Messages.Clear();
            // Removing NCR-1 succeeds for its creator.
            Assert.True(oDefects.RemoveNCR(new NCRList { nCRHeader = new NCRHeader { NCR_ID = oNCR.nCRHeader.NCR_ID } }) == ReturnCode.Success, Messages(oBaton));
            // No NCR header is left on the order.
            Assert.Equal(0L, System.Convert.ToInt64(TestSession.Scalar("SELECT COUNT(*) FROM NCR_HDR WHERE ORDER_ID = {0}", iOrderId.ToString())));
        }

        /// <summary>
        /// Status changes by hand, as the UpdateIssueStatus gateway hands each log to ProcessIssue: the approver
        /// approves, a resolve user takes it on, a closure user closes it (with its mail step); a change the rules do not
        /// allow is refused and the status stays.
        /// </summary>
        [Fact]
        public void IssueStatusIsChangedByHandAndAnIllegalChangeIsRefused()
        {
            // Login id 63301 and its origin are used by this test only.
            CBaton oBaton = SignedIn(63301);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(63301, oBaton), TestSession.Unique("IST"));
            TestSession.Query("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME) VALUES (63301, 'Issue status origin') ON CONFLICT DO NOTHING RETURNING ORIGIN_ID");
            Grant(oBaton, CEnumerator.Modules.ISS, (int)CEnumerator.IssueList.Security.CREATE);
            CDefectManagement oDefects = new CDefectManagement(ref oBaton);
            // The signed-in user is approver, resolve user and closure user, and a target date is
            // given, so the issue is not a draft.
            IssueList oIssue = new IssueList { issueHeader = new IssueHeader { ORDER_ID = iOrderId, ISSUE_REF_NO = "IS-9", ISSUE_DESCRIPTION = "Leak at the riser", ORIGIN_ID = 63301, APPROVER = oBaton.iUserId, TARGET_DATE = System.DateTime.Today.AddDays(7) },
                issueResolveUsers = new List<IssueResolveUser> { new IssueResolveUser { USER_ID = oBaton.iUserId } }, issueClosureUsers = new List<IssueClosureUser> { new IssueClosureUser { USER_ID = oBaton.iUserId } } };
            Assert.True(oDefects.CreateIssue(oIssue) == ReturnCode.Success, Messages(oBaton));
            DataRequest oHeader = By(("ISSUE_ID", (long)oIssue.issueHeader.ISSUE_ID), ("ISSUE_PROPERTIES", 0L));
            // A complete new issue starts pending approval.
            Assert.Equal((int)CEnumerator.enumIssueStatus.PENDING_FOR_APPROVAL, System.Convert.ToInt32(Rows(oDefects.GetIssueDetails(oHeader), "ISSUE_HEADER", oBaton)[0]["ISSUE_STATUS"]));
            // The same user passes it through each step in turn, and each change must succeed with
            // no message.
            foreach (CEnumerator.enumIssueStatus eStatus in new[] { CEnumerator.enumIssueStatus.APPROVED, CEnumerator.enumIssueStatus.IN_PROGRESS, CEnumerator.enumIssueStatus.CLOSED })
            {
                oBaton.Messages.Clear();
                // The comment carries the status name, so the history can show which change came
                // last.
                Assert.True(oDefects.ProcessIssue(new IssueProcessLog { issueProcessHeader = new IssueProcessHeader { ISSUE_ID = oIssue.issueHeader.ISSUE_ID, ISSUE_STATUS = (int)eStatus, COMMENTS = "To " + eStatus } }) == ReturnCode.Success, Messages(oBaton));
                Assert.Empty(oBaton.Messages);
                Assert.Equal((int)eStatus, System.Convert.ToInt32(Rows(oDefects.GetIssueDetails(oHeader), "ISSUE_HEADER", oBaton)[0]["ISSUE_STATUS"]));
            }
            // The first history row is the change to CLOSED, the last one made.
            Assert.Equal("To CLOSED", Rows(oDefects.GetIssueDetails(By(("ISSUE_ID", (long)oIssue.issueHeader.ISSUE_ID), ("ISSUE_PROPERTIES", (long)CEnumerator.PropIssueRelatedDetail.IssueHistory))), "ISSUE_HISTORY", oBaton)[0]["COMMENTS"]);
            // The change to 2 mails the resolve users (operation 94, MailOperationList.IssueReply, sub-operation 6), saved on a background task.
            string sSaved = null;
            // Polls up to 50 times at 200 ms, about ten seconds, for the background task to save
            // the mail.
            for (int i = 0; i < 50 && string.IsNullOrEmpty(sSaved); i++)
            {
                System.Threading.Thread.Sleep(200);
                // Subjects are joined with '|', so the equality below also fails if more than one
                // matching mail was saved to ADMIN.
                sSaved = TestSession.Scalar("SELECT string_agg(B.SUBJECT || '', '|') FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID WHERE B.OPERATION_ID = 94 AND B.OBJECT_ID = {0} AND R.MAIL_TO = 'ADMIN'", oIssue.issueHeader.ISSUE_ID.ToString()) as string;
            }
            Assert.Equal("An issue awaits completion", sSaved);

            // Moving from CLOSED to OPEN breaks the transition rules.
            Assert.NotEqual(ReturnCode.Success, oDefects.ProcessIssue(new IssueProcessLog { issueProcessHeader = new IssueProcessHeader { ISSUE_ID = oIssue.issueHeader.ISSUE_ID, ISSUE_STATUS = (int)CEnumerator.enumIssueStatus.OPEN } }));
            // Exactly one message is expected; only its start is matched, since it goes on to name
            // the statuses.
            Assert.StartsWith("The issue cannot go from status ", Assert.Single(oBaton.Messages).Message);
            // The refused change leaves the issue CLOSED.
            Assert.Equal((int)CEnumerator.enumIssueStatus.CLOSED, System.Convert.ToInt32(Rows(oDefects.GetIssueDetails(oHeader), "ISSUE_HEADER", oBaton)[0]["ISSUE_STATUS"]));
        }

        /// <summary>An issue pending approval is rejected without a message; a move of the rejected issue to Rejected again is refused with its message.</summary>
        [Fact]
        public void APendingIssueIsRejectedOnceAndARejectedOneIsRefused()
        {
            // Login id 70907 and its origin are used by this test only.
            CBaton oBaton = SignedIn(70907);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(70907, oBaton), TestSession.Unique("ISJ"));
            TestSession.Query("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME) VALUES (70907, 'Issue rejection origin') ON CONFLICT DO NOTHING RETURNING ORIGIN_ID");
            Grant(oBaton, CEnumerator.Modules.ISS, (int)CEnumerator.IssueList.Security.CREATE);
            CDefectManagement oDefects = new CDefectManagement(ref oBaton);
            // The issue is complete, so it starts pending approval and can be rejected.
            IssueList oIssue = new IssueList { issueHeader = new IssueHeader { ORDER_ID = iOrderId, ISSUE_REF_NO = "IS-J", ISSUE_DESCRIPTION = "Cracked sill", ORIGIN_ID = 70907, APPROVER = oBaton.iUserId, TARGET_DATE = System.DateTime.Today.AddDays(7) },
                issueResolveUsers = new List<IssueResolveUser> { new IssueResolveUser { USER_ID = oBaton.iUserId } }, issueClosureUsers = new List<IssueClosureUser> { new IssueClosureUser { USER_ID = oBaton.iUserId } } };
            Assert.True(oDefects.CreateIssue(oIssue) == ReturnCode.Success, Messages(oBaton));
            oBaton.Messages.Clear();
            // The first rejection succeeds and adds no message.
            Assert.True(oDefects.ProcessIssue(new IssueProcessLog { issueProcessHeader = new IssueProcessHeader { ISSUE_ID = oIssue.issueHeader.ISSUE_ID, ISSUE_STATUS = (int)CEnumerator.enumIssueStatus.REJECTED } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Empty(oBaton.Messages);
            // Rejecting a rejected issue is refused by the transition rules.
            Assert.NotEqual(ReturnCode.Success, oDefects.ProcessIssue(new IssueProcessLog { issueProcessHeader = new IssueProcessHeader { ISSUE_ID = oIssue.issueHeader.ISSUE_ID, ISSUE_STATUS = (int)CEnumerator.enumIssueStatus.REJECTED } }));
            Assert.StartsWith("The issue cannot go from status ", Assert.Single(oBaton.Messages).Message);
            // The status stays REJECTED after the refusal.
            Assert.Equal((int)CEnumerator.enumIssueStatus.REJECTED, System.Convert.ToInt32(Rows(oDefects.GetIssueDetails(By(("ISSUE_ID", (long)oIssue.issueHeader.ISSUE_ID), ("ISSUE_PROPERTIES", 0L))), "ISSUE_HEADER", oBaton)[0]["ISSUE_STATUS"]));
        }

        /// <summary>
        /// On a project as created (ORDER_SETTINGS lets its issues be reassigned to be rectified), a user who is
        /// neither the issue's creator, approver nor closure user needs the Edit right to update it; and an issue in progress
        /// is closed by a resolve user only. Both are refused to such a user and the issue stays as it was.
        /// </summary>
        [Fact]
        public void AnotherUserNeitherUpdatesNorClosesAnIssueWithoutItsRight()
        {
            // Login id 77702 creates the issue; a second user is signed in below.
            CBaton oBaton = SignedIn(77702);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(77702, oBaton), TestSession.Unique("IOU"));
            TestSession.Query("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME) VALUES (77702, 'Issue rights origin') ON CONFLICT DO NOTHING RETURNING ORIGIN_ID");
            Grant(oBaton, CEnumerator.Modules.ISS, (int)CEnumerator.IssueList.Security.CREATE);
            CDefectManagement oDefects = new CDefectManagement(ref oBaton);
            IssueList oIssue = new IssueList { issueHeader = new IssueHeader { ORDER_ID = iOrderId, ISSUE_REF_NO = "IS-R", ISSUE_DESCRIPTION = "Damp patch", ORIGIN_ID = 77702, APPROVER = oBaton.iUserId, TARGET_DATE = System.DateTime.Today.AddDays(7) },
                issueResolveUsers = new List<IssueResolveUser> { new IssueResolveUser { USER_ID = oBaton.iUserId } }, issueClosureUsers = new List<IssueClosureUser> { new IssueClosureUser { USER_ID = oBaton.iUserId } } };
            Assert.True(oDefects.CreateIssue(oIssue) == ReturnCode.Success, Messages(oBaton));
            // The creator approves the issue and takes it on, leaving it in progress for the
            // checks made by the other user.
            foreach (CEnumerator.enumIssueStatus eStatus in new[] { CEnumerator.enumIssueStatus.APPROVED, CEnumerator.enumIssueStatus.IN_PROGRESS })
            {
                Assert.True(oDefects.ProcessIssue(new IssueProcessLog { issueProcessHeader = new IssueProcessHeader { ISSUE_ID = oIssue.issueHeader.ISSUE_ID, ISSUE_STATUS = (int)eStatus } }) == ReturnCode.Success, Messages(oBaton));
            }
            DataRequest oHeader = By(("ISSUE_ID", (long)oIssue.issueHeader.ISSUE_ID), ("ISSUE_PROPERTIES", 0L));

            // A second user with login id 77703 is signed in on its own baton; the login name
            // given back is not used here.
            CBaton oOther = PlanningTests.SignedInAs(77703, out string sOther, true);
            // A service built on the other baton makes its calls as that user.
            CDefectManagement oOthers = new CDefectManagement(ref oOther);
            // That user is not the creator, approver or closure user and has no Edit right, so the
            // update is refused.
            Assert.NotEqual(ReturnCode.Success, oOthers.UpdateIssue(new IssueList { issueHeader = new IssueHeader { ISSUE_ID = oIssue.issueHeader.ISSUE_ID, ISSUE_DESCRIPTION = "Damp patch dried" } }));
            Assert.Contains("the right to edit", Messages(oOther));
            oOther.Messages.Clear();
            // Closing an in-progress issue is allowed only to its resolve users, and this user is
            // not one.
            Assert.NotEqual(ReturnCode.Success, oOthers.ProcessIssue(new IssueProcessLog { issueProcessHeader = new IssueProcessHeader { ISSUE_ID = oIssue.issueHeader.ISSUE_ID, ISSUE_STATUS = (int)CEnumerator.enumIssueStatus.CLOSED } }));
            Assert.Equal(new[] { "You may not close the issue: you are not one of its resolve users." }, oOther.Messages.Select(m => m.Message));
            Dictionary<string, object> oRow = Rows(oDefects.GetIssueDetails(oHeader), "ISSUE_HEADER", oBaton)[0];
            // Both the description and the IN_PROGRESS status are as they were before the two
            // refusals.
            Assert.Equal(new object[] { "Damp patch", (int)CEnumerator.enumIssueStatus.IN_PROGRESS }, new object[] { oRow["ISSUE_DESCRIPTION"], System.Convert.ToInt32(oRow["ISSUE_STATUS"]) });
        }

        /// <summary>
        /// Status changes by hand, as the UpdateNCRStatus gateway hands each log to ProcessNCR: an open NCR is
        /// completed, taken back to work in progress, sent back open, closed by its closure user and reopened; a change to the
        /// status it has is refused.
        /// </summary>
        [Fact]
        public void NCRStatusIsChangedByHandAndAChangeToItsOwnStatusIsRefused()
        {
            // Login id 63302 and its origin are used by this test only.
            CBaton oBaton = SignedIn(63302);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(63302, oBaton), TestSession.Unique("NST"));
            TestSession.Query("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME) VALUES (63302, 'NCR status origin') ON CONFLICT DO NOTHING RETURNING ORIGIN_ID");
            Grant(oBaton, CEnumerator.Objects.NCRQuality, CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Edit);
            CDefectManagement oDefects = new CDefectManagement(ref oBaton);
            // The NCR is complete, with approver, target date, resolve user and closure user, so
            // creation returns Success.
            NCRList oNCR = new NCRList { nCRHeader = new NCRHeader { ORDER_ID = iOrderId, NCR_TYPE_ID = (int)CEnumerator.DefectManagement.NCRType.QUALITY, NCR_REF_NO = "NCR-9", NCR_DESCRIPTION = "Cold joint", ORIGIN_ID = 63302, APPROVER = oBaton.iUserId, TARGET_DATE = System.DateTime.Today.AddDays(7) },
                nCRResolveUsers = new List<NCRResolveUser> { new NCRResolveUser { USER_ID = oBaton.iUserId } }, nCRClosureUsers = new List<NCRClosureUser> { new NCRClosureUser { USER_ID = oBaton.iUserId } } };
            Assert.True(oDefects.CreateNCR(oNCR) == ReturnCode.Success, Messages(oBaton));
            DataRequest oHeader = By(("NCR_ID", (long)oNCR.nCRHeader.NCR_ID), ("NCR_PROPERTIES", 0L));
            // Resolved, in progress, open, closed by its closure user (who is marked closed) and reopened (closure cleared).
            foreach (int iStatus in new[] { 4, 3, 2, 5, 2 })
            {
                oBaton.Messages.Clear();
                Assert.True(oDefects.ProcessNCR(new NCRProcessLog { nCRProcessHeader = new NCRProcessHeader { NCR_ID = oNCR.nCRHeader.NCR_ID, NCR_STATUS = iStatus, COMMENTS = "To " + iStatus } }) == ReturnCode.Success, Messages(oBaton));
                Assert.Empty(oBaton.Messages);
                // Each change is read back from the header straight after it is made.
                Assert.Equal(iStatus, System.Convert.ToInt32(Rows(oDefects.GetNCRDetails(oHeader), "NCR_HEADER", oBaton)[0]["NCR_STATUS"]));
                // IS_CLOSED reads 1 only after status 5 and is cleared again on reopening;
                // COALESCE turns a missing flag into 0 and || '' makes the value text.
                Assert.Equal(iStatus == 5 ? "1" : "0", TestSession.Scalar("SELECT COALESCE(IS_CLOSED, 0) || '' FROM NCR_CLOSURE_USERS WHERE NCR_ID = {0}", oNCR.nCRHeader.NCR_ID.ToString()));
            }
            // The latest history row is the final reopening to 2.
            Assert.Equal("To 2", Rows(oDefects.GetNCRDetails(By(("NCR_ID", (long)oNCR.nCRHeader.NCR_ID), ("NCR_PROPERTIES", (long)CEnumerator.NCRHMTables.HISTORY))), "NCR_HISTORY", oBaton)[0]["COMMENTS"]);

            // Moving an open NCR to status 2 is refused as already open.
            Assert.NotEqual(ReturnCode.Success, oDefects.ProcessNCR(new NCRProcessLog { nCRProcessHeader = new NCRProcessHeader { NCR_ID = oNCR.nCRHeader.NCR_ID, NCR_STATUS = 2 } }));
            Assert.Equal(new[] { "The NCR is open already." }, oBaton.Messages.Select(m => m.Message));
            // Moves the NCR to a given status with no comment and returns the code.
            System.Func<int, ReturnCode> fnTo = iStatus => oDefects.ProcessNCR(new NCRProcessLog { nCRProcessHeader = new NCRProcessHeader { NCR_ID = oNCR.nCRHeader.NCR_ID, NCR_STATUS = iStatus } });
            Assert.True(fnTo(5) == ReturnCode.Success, Messages(oBaton));
            oBaton.Messages.Clear();
            // Closing a closed NCR is refused with its own message.
            Assert.NotEqual(ReturnCode.Success, fnTo(5));
            Assert.Equal(new[] { "The NCR is closed already." }, oBaton.Messages.Select(m => m.Message));
            // Reopening leaves the NCR open for the updates below.
            Assert.True(fnTo(2) == ReturnCode.Success, Messages(oBaton));

            // UpdateNCR mails a newly added notification user (operation 97, MailOperationList.NCR, sub-operation 2), saved on a background task.
            oBaton.Messages.Clear();
            // Only the id and one notification user added with ADD_NOTIFICATION_USER are sent; the
            // other header fields are left out.
            Assert.True(oDefects.UpdateNCR(new NCRList { nCRHeader = new NCRHeader { NCR_ID = oNCR.nCRHeader.NCR_ID },
                nCRNotificationUsers = new List<NCRNotificationUser> { new NCRNotificationUser { USER_ID = oBaton.iUserId, OPERATION_ID = (int)CEnumerator.DefectManagement.Operations.ADD_NOTIFICATION_USER } } }) == ReturnCode.Success, Messages(oBaton));
            // The update must add no message, neither a warning nor an error.
            Assert.True(oBaton.Messages.Count == 0, Messages(oBaton));
            string sSaved = null;
            // Polls for up to about ten seconds for the mail saved on the background task.
            for (int i = 0; i < 50 && string.IsNullOrEmpty(sSaved); i++)
            {
                System.Threading.Thread.Sleep(200);
                sSaved = TestSession.Scalar("SELECT string_agg(B.SUBJECT || '', '|') FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID WHERE B.OPERATION_ID = 97 AND B.OBJECT_ID = {0} AND R.MAIL_TO = 'ADMIN'", oNCR.nCRHeader.NCR_ID.ToString()) as string;
            }
            Assert.Equal("You were added to an NCR", sSaved);
            // The check reads an added resolve user (Operations.ADD_RESOLVE_USER, as the writer does) as RESOLVED_BY: one who is a resolve user already is refused.
            oBaton.Messages.Clear();
            // The signed-in user is already the resolve user, so adding them again is refused.
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateNCR(new NCRList { nCRHeader = new NCRHeader { NCR_ID = oNCR.nCRHeader.NCR_ID },
                nCRResolveUsers = new List<NCRResolveUser> { new NCRResolveUser { USER_ID = oBaton.iUserId, OPERATION_ID = (int)CEnumerator.DefectManagement.Operations.ADD_RESOLVE_USER } } }));
            Assert.Equal(new[] { "A resolve user of the NCR is given twice or is one already." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // Taking off the only resolve user is refused, because at least one must remain.
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateNCR(new NCRList { nCRHeader = new NCRHeader { NCR_ID = oNCR.nCRHeader.NCR_ID },
                nCRResolveUsers = new List<NCRResolveUser> { new NCRResolveUser { USER_ID = oBaton.iUserId, OPERATION_ID = (int)CEnumerator.DefectManagement.Operations.REMOVE_RESOLVE_USER } } }));
            Assert.Equal(new[] { "An NCR keeps at least one resolve user: add one before taking off the last." }, oBaton.Messages.Select(m => m.Message));
            // Closure users and documents added as the writer adds them (Operations.ADD_CLOSURE_USER/ADD_DOCUMENT) are checked as APPROVED_BY/ACTION_DOCUMENT: a document is linked, then refused as linked already, as is a closure user.
            TestSession.Query("INSERT INTO DOC_INFO (IDOC_ID) VALUES (63302) ON CONFLICT DO NOTHING RETURNING IDOC_ID");
            // Builds a fresh request each time, linking document 63302 with ADD_DOCUMENT.
            System.Func<NCRList> fnDocument = () => new NCRList { nCRHeader = new NCRHeader { NCR_ID = oNCR.nCRHeader.NCR_ID }, nCRDocuments = new List<NCRDocument> { new NCRDocument { IDOC_ID = 63302, OPERATION_ID = (int)CEnumerator.DefectManagement.Operations.ADD_DOCUMENT } } };
            oBaton.Messages.Clear();
            Assert.True(oDefects.UpdateNCR(fnDocument()) == ReturnCode.Success, Messages(oBaton));
            // The NCR holds exactly that one document.
            Assert.Equal("63302", TestSession.Scalar("SELECT string_agg(IDOC_ID || '', ',') FROM NCR_DOCS WHERE NCR_ID = {0}", oNCR.nCRHeader.NCR_ID.ToString()));
            oBaton.Messages.Clear();
            // Linking the same document again is refused.
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateNCR(fnDocument()));
            Assert.Equal(new[] { "A document of the NCR is given twice or is linked already." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // The signed-in user is already the closure user, so adding them again is refused.
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateNCR(new NCRList { nCRHeader = new NCRHeader { NCR_ID = oNCR.nCRHeader.NCR_ID },
                nCRClosureUsers = new List<NCRClosureUser> { new NCRClosureUser { USER_ID = oBaton.iUserId, OPERATION_ID = (int)CEnumerator.DefectManagement.Operations.ADD_CLOSURE_USER } } }));
            Assert.Equal(new[] { "A closure user of the NCR is one already." }, oBaton.Messages.Select(m => m.Message));
            // With no default text for the removed users' mail (97 / 4), UpdateNCR frames no mail to send, not one with an empty subject.
            TestSession.Query("UPDATE MAIL_DEFAULT_MESSAGE SET SUB_OPERATION_ID = -4 WHERE OPERATION_ID = 97 AND SUB_OPERATION_ID = 4 RETURNING OPERATION_ID");
            System.Data.DataSet oFramed = new System.Data.DataSet();
            // Frames the removed-users mail for this NCR and the signed-in user directly through
            // CMail, filling oFramed by reference.
            new CMail(ref oBaton).FrameMailStructure(new Wrench_DataContract.Mail.MailRequest { mailList = new List<Wrench_DataContract.Mail.MailList> { new Wrench_DataContract.Mail.MailList { PROCESS_ID = 1,
                mailHeader = new Wrench_DataContract.Mail.MailHeader { OBJECT_ID = new List<int> { oNCR.nCRHeader.NCR_ID.Value }, OPERATION_ID = 97, SUB_OPERATION_ID = 4, EXT_MAIL_TYPE = 1, CONTENT_TYPE = 1 },
                mailInternalUsers = new List<Wrench_DataContract.Mail.MailInternalUser> { new Wrench_DataContract.Mail.MailInternalUser { USER_ID = oBaton.iUserId, MAIL_MODE = 0 } } } } }, ref oFramed);
            // Puts the default message back before the assertion, so a failing assertion does not
            // leave the table changed.
            TestSession.Query("UPDATE MAIL_DEFAULT_MESSAGE SET SUB_OPERATION_ID = 4 WHERE OPERATION_ID = 97 AND SUB_OPERATION_ID = -4 RETURNING OPERATION_ID");
            // Passes when no table or no framed row came back.
            Assert.False(oFramed.Tables.Count > 0 && oFramed.Tables[0].Rows.Count > 0, Messages(oBaton));

            // NotifyNCR (its mails frame on MailOperationList.Dashboard_NCR 96) takes only raised (2) or justified (1) NCRs.
            Assert.True(oDefects.ProcessNCR(new NCRProcessLog { nCRProcessHeader = new NCRProcessHeader { NCR_ID = oNCR.nCRHeader.NCR_ID, NCR_STATUS = 4 } }) == ReturnCode.Success, Messages(oBaton));
            oBaton.Messages.Clear();
            // The ids go as a JToken array, as NotifyIssue takes them.
            oDefects.NotifyNCR(By(("NCR_ID", Newtonsoft.Json.Linq.JToken.FromObject(new List<long> { (long)oNCR.nCRHeader.NCR_ID }))));
            Assert.Equal(new[] { "Only raised NCRs and NCRs whose justification is given can be notified." }, oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>
        /// NotifyIssue of an approved issue frames its mails under MailOperationList.Dashboard_Issue (Mail.Operations.IssueManagement),
        /// saves them for the approver and the issue's users, and marks the issue notified; a second notice is refused.
        /// </summary>
        [Fact]
        public void NotifyIssueMailsTheApproverAndUsersAndMarksTheIssueNotified()
        {
            // Login id 67020 and its origin are used by this test only.
            CBaton oBaton = SignedIn(67020);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(67020, oBaton), TestSession.Unique("INM"));
            TestSession.Query("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME) VALUES (67020, 'Issue notify origin') ON CONFLICT DO NOTHING RETURNING ORIGIN_ID");
            Grant(oBaton, CEnumerator.Modules.ISS, (int)CEnumerator.IssueList.Security.CREATE);
            CDefectManagement oDefects = new CDefectManagement(ref oBaton);
            // The signed-in user fills every role, including notification user, so both mails of
            // the notice go to ADMIN.
            IssueList oIssue = new IssueList { issueHeader = new IssueHeader { ORDER_ID = iOrderId, ISSUE_REF_NO = "IS-N", ISSUE_DESCRIPTION = "Loose handrail", ORIGIN_ID = 67020, APPROVER = oBaton.iUserId, TARGET_DATE = System.DateTime.Today.AddDays(7) },
                issueResolveUsers = new List<IssueResolveUser> { new IssueResolveUser { USER_ID = oBaton.iUserId } }, issueClosureUsers = new List<IssueClosureUser> { new IssueClosureUser { USER_ID = oBaton.iUserId } },
                issueNotificationUsers = new List<IssueNotificationUser> { new IssueNotificationUser { USER_ID = oBaton.iUserId } } };
            Assert.True(oDefects.CreateIssue(oIssue) == ReturnCode.Success, Messages(oBaton));
            // Only approved or submitted issues can be notified, so the issue is approved first.
            Assert.True(oDefects.ProcessIssue(new IssueProcessLog { issueProcessHeader = new IssueProcessHeader { ISSUE_ID = oIssue.issueHeader.ISSUE_ID, ISSUE_STATUS = (int)CEnumerator.enumIssueStatus.APPROVED } }) == ReturnCode.Success, Messages(oBaton));
            oBaton.Messages.Clear();
            DataRequest oNotify = By(("ISSUE_ID", Newtonsoft.Json.Linq.JToken.FromObject(new List<long> { (long)oIssue.issueHeader.ISSUE_ID })));
            oDefects.NotifyIssue(oNotify);
            // The notice must leave the process status at Success and add no message.
            Assert.True(oBaton.Messages.ProcessStatus == (int)ReturnCode.Success && oBaton.Messages.Count == 0, Messages(oBaton));
            // NOTIFICATION_STATUS becomes 1 once the issue is notified.
            Assert.Equal("1", TestSession.Scalar("SELECT NOTIFICATION_STATUS || '' FROM ISSUE_HDR WHERE ISSUE_ID = {0}", oIssue.issueHeader.ISSUE_ID.ToString()));
            // One mail to the approver, one to the issue's notification users, both in ADMIN's mailbox.
            Assert.Equal("An issue awaits your approval|An issue was raised", TestSession.Scalar("SELECT string_agg(B.SUBJECT || '', '|' ORDER BY B.SUB_OPERATION_ID) FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID WHERE B.OPERATION_ID = 33 AND B.OBJECT_ID = {0} AND R.MAIL_TO = 'ADMIN'", oIssue.issueHeader.ISSUE_ID.ToString()));
            // Notifying the same issue again is refused, since it is already marked notified.
            oDefects.NotifyIssue(oNotify);
            Assert.Equal(new[] { "An issue of the request has already been notified." }, oBaton.Messages.Select(m => m.Message));
        }
    }
}
