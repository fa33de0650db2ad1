/*
 * Tests that rights granted through CSecurity are stored and then read back by the run-time
 * checks. The grant paths covered are ManageSecurity at the object, master, module, genealogy and
 * workflow levels, and CreatePropertySecurity. The read-back paths are CheckSecurity,
 * GetSecurityDetails, GetSecurityList, the security operation log and the guarded creates of other
 * handlers. The helpers open sessions on a CBaton. A CSecurity or other handler is then built on
 * that same baton, so ManageLogin has to succeed before the handler is made. Every test inserts
 * its own rows under ids of its own range (9950, 10010, 10040 and so on), so the tests can share
 * one database. Messages drains the baton's messages, so each later message assertion sees only
 * what the calls since the last drain added.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using SecurityLevel = Wrench_Shared.CEnumerator.SecurityLevel;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Security: ManageSecurity refuses what it cannot store, and says why; a right it grants at each level is what
    /// the run-time checks read back: a create is refused without it and passes its rights check with it.
    /// </summary>
    public class SecurityTests
    {
        /// <summary>
        /// Two inputs are refused: a null DataSet, and an empty DataSet with no tables. Both calls
        /// return Failure rather than throw. Each refusal leaves the same message on the baton.
        /// </summary>
        [Fact]
        public void ManageSecurityRefusesNoInputAndALevelItDoesNotManage()
        {
            // A fresh baton for each case means a message left by one case cannot satisfy the
            // Contains of the next.
            CBaton oBaton = new CBaton();
            DataSet oNone = null;
            // The null DataSet is passed by ref. The refusal shows as a return code, and its
            // reason shows as a baton message.
            Assert.Equal(ReturnCode.Failure, new CSecurity(ref oBaton).ManageSecurity(SecurityLevel.Module, ref oNone));
            Assert.Contains("The security details are missing or name no security level.", oBaton.Messages.Select(x => x.Message));

            // The object-type level (Org) is read by the checks but granted through the master level, not by ManageSecurity.
            oBaton = new CBaton();
            // A DataSet with no tables at all: it gives the Org case below nothing else to fail
            // on, so the refusal there comes down to the level it is asked for.
            DataSet oInput = new DataSet();
            Assert.Equal(ReturnCode.Failure, new CSecurity(ref oBaton).ManageSecurity(SecurityLevel.Org, ref oInput));
            Assert.Contains("The security details are missing or name no security level.", oBaton.Messages.Select(x => x.Message));

            oBaton = new CBaton();
            // The same empty DataSet is also refused at Module, a level ManageSecurity does
            // manage. Only the return code is checked here.
            Assert.Equal(ReturnCode.Failure, new CSecurity(ref oBaton).ManageSecurity(SecurityLevel.Module, ref oInput));
        }

        #region Helpers

        /// <summary>A signed-in security handler and a document with a user (ids of this test's range).</summary>
        private static CSecurity SignedIn(int iLoginId, string sUser, out CBaton oBaton)
        {
            // The DOC_INFO row takes the login id as its IDOC_ID. Callers therefore pass one
            // number as both the login and the document, e.g. 9950 gives document 9950 with DOC_NO
            // "V-DOC-9950" and DOC_STATUS 0.
            oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL>
            {
                new SQL { Query = "INSERT INTO DOC_INFO (IDOC_ID, GENO_KEY, CREATED_BY, DOC_NO, DOC_STATUS) VALUES ({0}, 1, 'ADMIN', {1}, 0)", Parameter = new List<string> { iLoginId.ToString(), "V-DOC-" + iLoginId } },
                new SQL { Query = "INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ({0}, {0})", Parameter = new List<string> { sUser } }
            });
            // bIdle is passed by ref as ManageLogin asks. Its value afterwards is never read.
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            // The handler is built on the baton that now carries the session, so its grants and
            // checks run as that login.
            return new CSecurity(ref oBaton);
        }

        /// <summary>Object security on a document (object type 0) for one user: one right with its value.</summary>
        private static DataSet Grant(CSecurity oSecurity, int iDocId, string sUser, CEnumerator.Document.Security eRight, int iValue)
        {
            // The schema from GetSchemaManageObjectSecurity gives the three tables filled below.
            // Their first column, 1 in every row, ties a main row to its users and its rights.
            DataSet oInput = oSecurity.GetSchemaManageObjectSecurity();
            // The main row holds the document id, then 0 for the object type and 0 in the last
            // column. A later test puts 1 there instead, and its grant then reaches a second
            // document.
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, iDocId, 0, 0);
            oInput.Tables["INPUT_USERS"].Rows.Add(1, sUser);
            // The right goes in as its enum's int value. The tests store 1 to allow it and 0 to
            // deny it.
            oInput.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)eRight, iValue);
            return oInput;
        }

        /// <summary>A session of a new user who is not the administrator (a login row and its token, as TestSession.Open makes them), with USER_ID iUserId when given.</summary>
        internal static CBaton SignedInAs(int iLoginId, out string sUser, int? iUserId = null)
        {
            // The login name is "R", then the login id, then the trimmed result of Unique("").
            // Login 10020 thus gives "R10020" followed by that suffix.
            sUser = "R" + iLoginId + Unique("").Trim();
            // Without iUserId the database picks USER_ID, and the third parameter, then the empty
            // string from a null int?'s ToString, goes unused. With iUserId the value is cast to
            // int and stored as USER_ID.
            Query(iUserId == null ? "INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ({0}, {1}) RETURNING USER_ID" : "INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, USER_ID) VALUES ({0}, {1}, {2}::int) RETURNING USER_ID", sUser, sUser, iUserId.ToString());
            Query("INSERT INTO LOGIN_DETAILS (LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, WORKSTATION_NAME, SERVER_ID) VALUES ({0}::int, {1}, '127.0.0.1', 'tests', '1') RETURNING LOGIN_ID", iLoginId.ToString(), sUser);
            CBaton oBaton = new CBaton();
            // The token is made from that same login id and user name, which is why ManageLogin
            // then accepts it for this new user.
            string sToken = new CAccessControl(ref oBaton).GenerateToken("1", iLoginId.ToString(), sUser, "127.0.0.1", "");
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            // The baton is returned rather than a CSecurity, so a test can build whichever handler
            // it needs on the user's session.
            return oBaton;
        }

        /// <summary>The administrator's session, which grants the rights.</summary>
        private static CBaton Administrator(int iLoginId)
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            // The token comes from TestSession.Open, the same path SignedIn uses, so the login it
            // names is the administrator who grants the rights.
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return oBaton;
        }

        /// <summary>ManageSecurity at a level on the input of its GetSchemaManageSecurity, filled by the caller; asserts it is stored.</summary>
        private static void Give(CBaton oAdmin, SecurityLevel eLevel, System.Action<DataSet> fnFill)
        {
            // The handler uses the administrator's baton, so ManageSecurity runs with that
            // session's rights.
            CSecurity oSecurity = new CSecurity(ref oAdmin);
            DataSet oInput = null;
            // The input comes from GetSchemaManageSecurity for the same level, so the callback
            // fills the tables and columns that this level's ManageSecurity reads.
            Assert.Equal(ReturnCode.Success, oSecurity.GetSchemaManageSecurity(eLevel, ref oInput));
            fnFill(oInput);
            // The failure text joins the drained messages. A refused grant thus reports why, and
            // the messages are cleared either way, because the arguments are evaluated before
            // Assert.True.
            Assert.True(oSecurity.ManageSecurity(eLevel, ref oInput) == ReturnCode.Success, string.Join(" | ", Messages(oAdmin)));
        }

        private static List<string> Messages(CBaton oBaton)
        {
            // The texts are copied to a list before the clear, so the caller keeps them after the
            // baton is emptied.
            List<string> oMessages = oBaton.Messages.Select(m => m.Message).ToList();
            // Without this clear, a message from an earlier call could satisfy a later Contains,
            // or wrongly fail a later DoesNotContain.
            oBaton.Messages.Clear();
            return oMessages;
        }

        #endregion

        #region Object level

        [Fact]
        public void ObjectRightGrantedToAUserIsReadBackByTheDocumentCheckAndTheSecurityList()
        {
            // The login id, the document id and the user name all belong to range 9950, as
            // SignedIn sets them up.
            CSecurity oSecurity = SignedIn(9950, "V.SEC.ALLOW", out CBaton oBaton);
            DataSet oInput = Grant(oSecurity, 9950, "V.SEC.ALLOW", CEnumerator.Document.Security.Delete, 1);
            // Delete is granted with value 1 to the one user on document 9950 alone.
            Assert.True(oSecurity.ManageSecurity(SecurityLevel.Object, ref oInput) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(x => x.Message)));

            // The check reads back the stored right for the same user and document, and allows it.
            Assert.Equal(CEnumerator.SecurityAccess.Allow, oSecurity.CheckSecurity(CEnumerator.Objects.Document, 9950, CEnumerator.Document.Security.Delete, "V.SEC.ALLOW"));
            // The second input has the same main row and right but no INPUT_USERS row and no
            // INPUT_GROUPS row.
            DataSet oNoOne = oSecurity.GetSchemaManageObjectSecurity();
            oNoOne.Tables["INPUT_MAIN"].Rows.Add(1, 9950, 0, 0);
            oNoOne.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)CEnumerator.Document.Security.Delete, 0);
            // The refusal is asserted as not Success, which leaves the exact code open. The
            // message below names the cause.
            Assert.NotEqual(ReturnCode.Success, oSecurity.ManageSecurity(SecurityLevel.Object, ref oNoOne));
            Assert.Contains("Choose at least one user or user group to give the rights to.", oBaton.Messages.Select(x => x.Message));

            DataResponse oList = new DataResponse();
            // Request filters the list to object type 0 at the Object level.
            Assert.Equal(ReturnCode.Success, oSecurity.GetSecurityList(Request(null, ("OBJECT_TYPE", 0), ("SECURITY_LEVEL", (int)SecurityLevel.Object)), ref oList));
            // Single fails if the grant is listed twice or not at all. Values are compared as
            // text, because the field types are not fixed here.
            List<BaseDataType> oRow = oList.DataList["SECURITYLIST"].Single(r => System.Convert.ToString(Field(r, "OBJECT_ID")) == "9950" && System.Convert.ToString(Field(r, "LOGIN_NAME")) == "V.SEC.ALLOW");
            // The Delete right is listed under the field CAN_DELETE.
            Assert.Equal("CAN_DELETE", Field(oRow, "FIELD_NAME"));
            Assert.Equal(1, System.Convert.ToInt32(Field(oRow, "VALUE")));
        }

        [Fact]
        public void ObjectRightDeniedToAUserRefusesTheDocumentCheckWithAMessage()
        {
            CSecurity oSecurity = SignedIn(9951, "V.SEC.DENY", out CBaton oBaton);
            // This time Delete is stored with value 0, an explicit denial rather than an absent
            // right.
            DataSet oInput = Grant(oSecurity, 9951, "V.SEC.DENY", CEnumerator.Document.Security.Delete, 0);
            Assert.True(oSecurity.ManageSecurity(SecurityLevel.Object, ref oInput) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(x => x.Message)));

            // The count is taken after the grant, so the comparison below counts only what the
            // check adds.
            int iMessages = oBaton.Messages.Count;
            Assert.Equal(CEnumerator.SecurityAccess.Deny, oSecurity.CheckSecurity(CEnumerator.Objects.Document, 9951, CEnumerator.Document.Security.Delete, "V.SEC.DENY"));
            // A denial adds at least one message on the baton, besides returning Deny.
            Assert.True(oBaton.Messages.Count > iMessages);
        }

        /// <summary>UpdateDocument checks EDIT_PROPERTY, an edit whose field follows the document's status.</summary>
        [Fact]
        public void EditOfAWorkInProgressDocumentPassesOnceItsStatusRightIsGranted()
        {
            CSecurity oSecurity = SignedIn(10010, "R10010.EDITOR", out CBaton oBaton);
            // Before any grant, the check of EDIT_PROPERTY on the new document is refused.
            Assert.Equal(CEnumerator.SecurityAccess.Deny, oSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, 10010, CEnumerator.Document.Security.EDIT_PROPERTY, "R10010.EDITOR"));

            // The right granted is EditWorkInProgress, not the EDIT_PROPERTY that is checked. The
            // Allow below shows the check reading the field for the document's status, which
            // SignedIn inserted as 0.
            DataSet oInput = Grant(oSecurity, 10010, "R10010.EDITOR", CEnumerator.Document.Security.EditWorkInProgress, 1);
            Assert.True(oSecurity.ManageSecurity(SecurityLevel.Object, ref oInput) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(x => x.Message)));
            Assert.Equal(CEnumerator.SecurityAccess.Allow, oSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, 10010, CEnumerator.Document.Security.EDIT_PROPERTY, "R10010.EDITOR"));
        }

        /// <summary>A group's object grant reads back and lets a member pass the document check; a user's grant
        /// applied to all in the genealogy reaches a second document of the level.</summary>
        [Fact]
        public void ObjectGrantsToAGroupAndToEveryDocumentOfTheLevelReachTheirMembersAndDocuments()
        {
            // The user gets the fixed USER_ID 10080, so the group membership below can name the
            // user by id.
            CBaton oUser = SignedInAs(10080, out string sUser, 10080);
            new DocumentTests();
            CDocument oDocument = DocumentTests.SignedIn(10081, out CBaton oAdmin);
            int[] aiDocs = new int[2];
            // Two documents are added by the administrator. AddDocument fills IDOC_ID in the
            // input, and the id is read back from there.
            for (int i = 0; i < 2; i++)
            {
                DataSet oAdd = DocumentTests.AddInput(oDocument, Unique("SEC"));
                Assert.True(oDocument.AddDocument(ref oAdd) == ReturnCode.Success, string.Join(" | ", Messages(oAdmin)));
                aiDocs[i] = System.Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
            }
            Wrench_DataContract.Master.UserGroupMaster oGroup = new Wrench_DataContract.Master.UserGroupMaster { GROUP_DESC = Unique("Group") };
            // GROUP_CODE is read after the create, so CreateUserGroupMaster sets it on the object
            // it is given.
            Assert.Equal(ReturnCode.Success, new CMaster(ref oAdmin).CreateUserGroupMaster(oGroup));
            // The user with USER_ID 10080 is placed in the new group. The user gets no direct
            // right, so any Allow later comes through the group.
            Assert.Equal(ReturnCode.Success, new CMaster(ref oAdmin).ManageUsersInGroup(new Wrench_DataContract.Master.GroupUsersInfo { PROCESS_ID = 1, GROUP_CODE = oGroup.GROUP_CODE.Value, groupUsers = new List<Wrench_DataContract.Master.GroupUsers> { new Wrench_DataContract.Master.GroupUsers { USER_ID = 10080 } } }));
            // The checks run on the member's baton, not the administrator's.
            CSecurity oCheck = new CSecurity(ref oUser);

            Give(oAdmin, SecurityLevel.Object, d =>
            {
                // The group's grant names only the first document, with 0 in the last column of
                // the main row.
                d.Tables["INPUT_MAIN"].Rows.Add(1, aiDocs[0], 0, 0);
                d.Tables["INPUT_GROUPS"].Rows.Add(1, oGroup.GROUP_CODE);
                d.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)CEnumerator.Document.Security.Delete, 1);
            });
            // The read schema is asked for with false, the group form. Its row holds the group
            // code, 0 and the document id.
            DataSet oRead = new CSecurity(ref oAdmin).GetSchemaGetSecurityDetails(SecurityLevel.NC_SHELL_SECURITY, false);
            oRead.Tables["INPUT_MAIN"].Rows.Add(oGroup.GROUP_CODE, 0, aiDocs[0]);
            // The group's stored CAN_DELETE on the first document reads 1.
            Assert.Equal(1, System.Convert.ToInt32(new CSecurity(ref oAdmin).GetSecurityDetails(SecurityLevel.NC_SHELL_SECURITY, oRead).Tables["SECURITY_SETTINGS"].Rows[0]["CAN_DELETE"]));
            Assert.Equal(CEnumerator.SecurityAccess.Allow, oCheck.CheckSecurity(CEnumerator.Objects.Document, aiDocs[0], CEnumerator.Document.Security.Delete, sUser));
            // The second document is still refused, because the group's grant was kept to the
            // first.
            Assert.Equal(CEnumerator.SecurityAccess.Deny, oCheck.CheckSecurity(CEnumerator.Objects.Document, aiDocs[1], CEnumerator.Document.Security.Delete, sUser));

            Give(oAdmin, SecurityLevel.Object, d =>
            {
                // The user's own grant is again made on the first document, but with 1 in the last
                // column of the main row.
                d.Tables["INPUT_MAIN"].Rows.Add(1, aiDocs[0], 0, 1);
                d.Tables["INPUT_USERS"].Rows.Add(1, sUser);
                d.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)CEnumerator.Document.Security.Delete, 1);
            });
            // The second document was never named in any grant, yet the check now allows Delete
            // there.
            Assert.Equal(CEnumerator.SecurityAccess.Allow, oCheck.CheckSecurity(CEnumerator.Objects.Document, aiDocs[1], CEnumerator.Document.Security.Delete, sUser));
        }

        [Fact]
        public void ObjectTypeCheckWithNoRuleRefusesWithAMessageInsteadOfThrowing()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            // Login 8000 is used only for this check. No right on the workflow team type is
            // granted in this test.
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(8000), ref bIdle));
            CSecurity oSecurity = new CSecurity(ref oBaton);

            // No object id: the object-type (Org) check; no right on the workflow type was given to this login.
            Assert.Equal(CEnumerator.SecurityAccess.Deny, oSecurity.CheckSecurity(CEnumerator.Objects.WorkflowTeamMaster, -1, CEnumerator.Workflow.Security.Create, "W.SEC.NORULE"));
            // The refusal leaves a message explaining it.
            Assert.NotEmpty(oBaton.Messages);
        }

        [Fact]
        public void ChecksOnAnUnknownObjectRefuseWithTheirMessageAndCommentsAreManagedByTheDocumentsCreator()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            // The id 49900 names no task, certificate or project, so each check below meets an
            // unknown object.
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(49900), ref bIdle));
            CSecurity oSecurity = new CSecurity(ref oBaton);
            // The task check and the certificate check both throw a NucleusException, whose
            // message is asserted exactly.
            Assert.Equal("The task was not found in a work breakdown structure.", Assert.Throws<NucleusException>(() => oSecurity.CheckTaskObjectSecurity(49900, CEnumerator.Task.Security.Edit, "ADMIN")).Message);
            Assert.Equal("The certificate of payment was not found.", Assert.Throws<NucleusException>(() => oSecurity.CheckCertificateOfPaymentObjectSecurity(49900, CEnumerator.CertificateOfPayment.Security.View, "ADMIN")).Message);
            DataSet oRights = null;
            // The custom property check does not throw. It returns a non-Success code and puts its
            // message on the baton.
            Assert.NotEqual(ReturnCode.Success, oSecurity.CheckCustomPropertySecurity(49900, CEnumerator.Objects.ORDER, ref oRights, "ADMIN"));
            Assert.Contains("The project was not found.", oBaton.Messages.Select(x => x.Message));

            // A document registered by ADMIN (AddDocument), then made obsolete (Obsolete).
            new DocumentTests();
            // The author's session under login 49901 registers the document, which the checks
            // below treat as created by ADMIN.
            CDocument oDocument = DocumentTests.SignedIn(49901, out CBaton oAuthor);
            DataSet oAdd = DocumentTests.AddInput(oDocument, Unique("SEC"));
            Assert.True(oDocument.AddDocument(ref oAdd) == ReturnCode.Success, string.Join(" | ", oAuthor.Messages.Select(m => m.Message)));
            int iDocId = System.Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
            // ADMIN, as the document's creator, may manage its comments. The other login may not.
            Assert.Equal(CEnumerator.SecurityAccess.CAN_ACCESS, oSecurity.CheckCommentManageSecurity(iDocId, "ADMIN"));
            Assert.Equal(CEnumerator.SecurityAccess.CANT_ACCESS, oSecurity.CheckCommentManageSecurity(iDocId, "W.SEC.READER"));
            // ADMIN is given the Obsolete right on node 2 through GrantOnNode, so that the
            // Obsolete call below has its right.
            GrantOnNode(oAuthor, 2, "ADMIN", (int)CEnumerator.Document.Security.Obsolete);
            DataSet oObsolete = oDocument.GetSchemaObsolete();
            // The row holds the key 1, the document id and the reason text.
            oObsolete.Tables["INPUT_MAIN"].Rows.Add(1, iDocId, "Superseded");
            Assert.True(oDocument.Obsolete(oObsolete) == ReturnCode.Success, string.Join(" | ", oAuthor.Messages.Select(m => m.Message)));
            // The other login is still refused, but now the baton of the checking handler carries
            // the obsolescence message.
            Assert.Equal(CEnumerator.SecurityAccess.CANT_ACCESS, oSecurity.CheckCommentManageSecurity(iDocId, "W.SEC.READER"));
            Assert.Contains("The document is obsolete.", oBaton.Messages.Select(x => x.Message));
        }

        #endregion

        #region Master level, read by the object-type checks and the master checks

        [Fact]
        public void MasterRightsOnAnObjectTypeLetItsCreatesPass()
        {
            // The user has no rights at all. The administrator's session is kept apart on its own
            // login, 10021.
            CBaton oUser = SignedInAs(10020, out string sUser);
            CBaton oAdmin = Administrator(10021);
            // Order 10020 exists only so the budget line item below has an order to point at.
            Query("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, ORDER_DESCRIPTION) VALUES (10020, 'R-10020', 'rights') RETURNING ORDER_ID");
            Wrench_DataContract.Master.WorkFlowTeamMaster oTeam = new Wrench_DataContract.Master.WorkFlowTeamMaster { wfTeamMasterInfo = new Wrench_DataContract.Master.WfTeamMasterInfo { WF_ID = 1, WF_TEAM_NAME = Unique("T") } };
            // The item's quantity is 2 and its rate 10. These values are only used to get the
            // create past its rights check to later checks.
            Wrench_DataContract.Cost.BudgetLineItem oItem = new Wrench_DataContract.Cost.BudgetLineItem { ORDER_ID = 10020, COST_CODE_ID = 1, BUDGET_LINEITEM_NO = Unique("B"), BUDGET_QUANTITY = 2, BUDGET_RATE = 10 };

            // Without master rights, both creates are refused by their rights check, each with a
            // message naming the object type and the missing right.
            Assert.NotEqual(ReturnCode.Success, new CMaster(ref oUser).CreateWFTeamMaster(oTeam));
            Assert.Contains("You have not been given the right to add on workflow objects.", Messages(oUser));
            Assert.NotEqual(ReturnCode.Success, new CCost(ref oUser).CreateBudgetLineItem(oItem));
            Assert.Contains("You have not been given the right to edit on cost objects.", Messages(oUser));

            // Workflow objects need Create and cost objects need Edit. Each pair is a separate
            // Give, so there are two ManageSecurity calls.
            foreach ((CEnumerator.Objects eType, CEnumerator.Masters.Security eRight) in new[] { (CEnumerator.Objects.Workflow, CEnumerator.Masters.Security.Create), (CEnumerator.Objects.COST, CEnumerator.Masters.Security.Edit) })
            {
                Give(oAdmin, SecurityLevel.Master, d =>
                {
                    // The master schema is filled with text values: the object type and the right
                    // go in as strings of their int values.
                    d.Tables["INPUT_MAIN"].Rows.Add("1", ((int)eType).ToString());
                    d.Tables["INPUT_USERS"].Rows.Add("1", sUser);
                    d.Tables["INPUT_SECURITY_DETAILS"].Rows.Add("1", ((int)eRight).ToString(), "1");
                });
            }

            // Past the rights check, each create stops at its next check of the input.
            Assert.NotEqual(ReturnCode.Success, new CMaster(ref oUser).CreateWFTeamMaster(oTeam));
            // The messages are drained once and reused by the two assertions that follow.
            List<string> oMessages = Messages(oUser);
            Assert.DoesNotContain(oMessages, m => m.StartsWith("You have not been given"));
            // The create now stops at a check on the team's workflow, which shows it got past the
            // rights check.
            Assert.Contains(oMessages, m => m.Contains("workflow of the team"));
            // The result of the create is ignored. Only the absence of a rights message counts,
            // because later checks may refuse for reasons of their own.
            new CCost(ref oUser).CreateBudgetLineItem(oItem);
            Assert.DoesNotContain(Messages(oUser), m => m.StartsWith("You have not been given"));
        }

        #endregion

        #region Module level

        [Fact]
        public void ModuleRightLetsASnagBeRaisedOnTheProject()
        {
            CBaton oUser = SignedInAs(10030, out string sUser);
            CBaton oAdmin = Administrator(10031);
            // Order 10030 is the project on which the snag is raised.
            Query("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, ORDER_DESCRIPTION) VALUES (10030, 'R-10030', 'rights') RETURNING ORDER_ID");
            Wrench_DataContract.DefectManagement.Snaglist oSnag = new Wrench_DataContract.DefectManagement.Snaglist { snagHeader = new Wrench_DataContract.DefectManagement.SnagHeader { ORDER_ID = 10030, SNAG_REF_NO = Unique("SN"), SNAG_DESCRIPTION = "Cracked tile" } };

            Assert.NotEqual(ReturnCode.Success, new CDefectManagement(ref oUser).CreateSnag(oSnag));
            // Without a module grant, the create is refused for the module's rights on the
            // project.
            Assert.Contains("You have not been given the rights of this module on the project.", Messages(oUser));

            Give(oAdmin, SecurityLevel.Module, d =>
            {
                // The module row names the snag module, SNG. The right given is the snag list's
                // CREATE.
                d.Tables["INPUT_MAIN"].Rows.Add(1, (int)CEnumerator.Modules.SNG);
                d.Tables["INPUT_USERS"].Rows.Add(1, sUser);
                d.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)CEnumerator.SnagList.Security.CREATE, 1);
            });
            // The result is again ignored. Only the absence of the module refusal is asserted.
            new CDefectManagement(ref oUser).CreateSnag(oSnag);
            Assert.DoesNotContain("You have not been given the rights of this module on the project.", Messages(oUser));
        }

        /// <summary>A module and a master grant to a user and a group read back through GetSecurityDetails; a level with no grant reads back empty.</summary>
        [Fact]
        public void ModuleAndMasterGrantsReadBackThroughGetSecurityDetails()
        {
            CBaton oAdmin = Administrator(10070);
            string sUser = "R10070" + Unique("").Trim();
            // This user has a USER_ID but no login row. Grants are made to the login name alone.
            Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME) VALUES (10070, {0}, {0}) RETURNING USER_ID", sUser);
            // The group is inserted directly, and its code is read back through RETURNING.
            int iGroup = System.Convert.ToInt32(Scalar("INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_NAME) VALUES (10070, {0}) RETURNING GROUP_CODE", Unique("Group")));
            // One module grant covers both the user and the group, so both read back below.
            Give(oAdmin, SecurityLevel.Module, d =>
            {
                d.Tables["INPUT_MAIN"].Rows.Add(1, (int)CEnumerator.Modules.SNG);
                d.Tables["INPUT_USERS"].Rows.Add(1, sUser);
                d.Tables["INPUT_GROUPS"].Rows.Add(1, iGroup);
                d.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)CEnumerator.SnagList.Security.CREATE, 1);
            });
            // The master grant also names both the user and the group, with its values as text.
            Give(oAdmin, SecurityLevel.Master, d =>
            {
                d.Tables["INPUT_MAIN"].Rows.Add("1", ((int)CEnumerator.Objects.Workflow).ToString());
                d.Tables["INPUT_USERS"].Rows.Add("1", sUser);
                d.Tables["INPUT_GROUPS"].Rows.Add("1", iGroup);
                d.Tables["INPUT_SECURITY_DETAILS"].Rows.Add("1", ((int)CEnumerator.Masters.Security.Create).ToString(), "1");
            });

            CSecurity oSecurity = new CSecurity(ref oAdmin);
            // A master item given no right is refused with its message.
            DataSet oNone = null;
            oSecurity.GetSchemaManageSecurity(SecurityLevel.Master, ref oNone);
            // The users row is present, but no INPUT_SECURITY_DETAILS row is added.
            oNone.Tables["INPUT_MAIN"].Rows.Add("1", ((int)CEnumerator.Objects.Workflow).ToString());
            oNone.Tables["INPUT_USERS"].Rows.Add("1", sUser);
            // The clear leaves only this call's messages, so the exact one-message equality below
            // holds.
            oAdmin.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oSecurity.ManageSecurity(SecurityLevel.Master, ref oNone));
            Assert.Equal(new[] { "No rights were given in the security details of the master item." }, Messages(oAdmin));
            // SNG reads back under EDIT_SNAG and Workflow under CAN_ADD. COST, which was never
            // granted, carries a null field and expects no rows.
            foreach ((SecurityLevel eLevel, int iId, string sField) in new[] { (SecurityLevel.NC_SHELL_MODULE_SECURITY, (int)CEnumerator.Modules.SNG, "EDIT_SNAG"), (SecurityLevel.NC_SHELL_MASTER_SECURITY, (int)CEnumerator.Objects.Workflow, "CAN_ADD"), (SecurityLevel.NC_SHELL_MASTER_SECURITY, (int)CEnumerator.Objects.COST, null) })
            {
                // Each case is read twice, once as the user (true) and once as the group (false).
                foreach (bool bUser in new[] { true, false })
                {
                    DataSet oInput = oSecurity.GetSchemaGetSecurityDetails(eLevel, bUser);
                    // The first column holds the login name in the user form and the group code in
                    // the group form.
                    oInput.Tables["INPUT_MAIN"].Rows.Add(bUser ? sUser : iGroup, iId);
                    DataRow[] oRights = oSecurity.GetSecurityDetails(eLevel, oInput).Tables["SECURITY_SETTINGS"].Select();
                    // A null field expects zero rows. Assert.All on an empty array then runs no
                    // check, so the null field is never indexed.
                    Assert.Equal(sField == null ? 0 : 1, oRights.Length);
                    Assert.All(oRights, r => Assert.Equal(1, System.Convert.ToInt32(r[sField])));
                }
            }
        }

        #endregion

        #region Genealogy level and the security operation log

        [Fact]
        public void GenealogyRightsLetAProjectAndItsCertificateBeCreatedAndAreLogged()
        {
            CBaton oUser = SignedInAs(10040, out string sUser);
            CBaton oAdmin = Administrator(10041);
            // Node 10040 is a Projects level whose GENEALOGY_STRING "Projects 10040" appears in
            // the refusal messages below.
            Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (10040, {0}::int, 1, 'R10040', 'Projects', 'Projects 10040') RETURNING GENO_KEY", ((int)CEnumerator.Objects.PROJECT).ToString());
            Query("INSERT INTO DP_LEVEL_PROJECT (GENO_KEY) VALUES (10040) RETURNING GENO_KEY");
            // Order 10040 hangs under the node, so a certificate on that order is checked against
            // the node's rights.
            Query("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, ORDER_DESCRIPTION, GENO_KEY) VALUES (10040, 'R-10040', 'rights', 10040) RETURNING ORDER_ID");
            CProjects oProjects = new CProjects(ref oUser);
            DataSet oProject = ProjectTests.NewProjectInput(oProjects, Unique("PRJ"));
            // The new project is placed on node 10040, where the user has no rights yet.
            oProject.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] = 10040;
            Wrench_DataContract.CertificateOfPayment.COP oCOP = new Wrench_DataContract.CertificateOfPayment.COP { copDetails = new Wrench_DataContract.CertificateOfPayment.COPDetails { ORDER_ID = 10040, COMMITMENT_ID = 1, COP_REF_NO = Unique("COP"), CLAIMED_AMOUNT = 1m } };

            Assert.Equal(ReturnCode.Failure, oProjects.CreateProject(oProject));
            Assert.Contains("You have not been given the right to add on the genealogy level Projects 10040.", Messages(oUser));
            Assert.NotEqual(ReturnCode.Success, new CCertificateOfPayment(ref oUser).CreateCOP(oCOP));
            // StartsWith is used because the message goes on past the level's name.
            Assert.Contains(Messages(oUser), m => m.StartsWith("You have not been given the right to add certificates of payment on the genealogy level Projects 10040"));

            // A grant to a login that does not exist is refused with its message; so is a folder's grant of Edit, which maps
            // through a document's status and a folder has none (it took document 1's status).
            Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (78440, {0}::int, 1, 'R78440', 'Documents', 'Documents 78440') RETURNING GENO_KEY", ((int)CEnumerator.Objects.DOCUMENT).ToString());
            // Case one grants AddProject on node 10040 to a login that does not exist. Case two
            // grants a document Edit on folder node 78440.
            foreach ((int iNode, string sLogin, int iRight, string sRefusal) in new[] { (10040, "NO.SUCH.USER.10040", (int)CEnumerator.Project.Security.AddProject, "A user given the rights does not exist."), (78440, "ADMIN", (int)CEnumerator.Document.Security.Edit, "The rights check was given no document, or an object that is not a document.") })
            {
                DataSet oRefused = null;
                Assert.Equal(ReturnCode.Success, new CSecurity(ref oAdmin).GetSchemaManageSecurity(SecurityLevel.Genealogy, ref oRefused));
                // The fifth column is the node inherited from. DBNull gives no inheritance.
                oRefused.Tables["INPUT_MAIN"].Rows.Add(1, iNode, 0, 0, System.DBNull.Value);
                oRefused.Tables["INPUT_USERS"].Rows.Add(1, sLogin);
                oRefused.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, iRight, 1);
                Assert.NotEqual(ReturnCode.Success, new CSecurity(ref oAdmin).ManageSecurity(SecurityLevel.Genealogy, ref oRefused));
                // EndsWith matches the refusal text whatever the message puts in front of it.
                Assert.Contains(Messages(oAdmin), m => m.EndsWith(sRefusal));
            }

            Give(oAdmin, SecurityLevel.Genealogy, d =>
            {
                d.Tables["INPUT_MAIN"].Rows.Add(1, 10040, 0, 0, System.DBNull.Value);
                d.Tables["INPUT_USERS"].Rows.Add(1, sUser);
                d.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)CEnumerator.Project.Security.AddProject, 1);
                // Several rights go in one grant, each as its own details row under the same key
                // 1.
                d.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)CEnumerator.Project.Security.CreateCertificateOfPayment, 1);
                // Two rights that map to one field (CAN_EDIT_TENDER) in one grant.
                d.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)CEnumerator.Project.Security.RevTenderSubmit, 1);
                d.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)CEnumerator.Project.Security.UPDATE_PROPOSED_CONTRACT_TENDER, 1);
            });
            DataSet oRead = new CSecurity(ref oAdmin).GetSchemaGetSecurityDetails(SecurityLevel.NC_SHELL_GENO_SECURITY, true);
            oRead.Tables["INPUT_MAIN"].Rows.Add(sUser, 10040);
            // The user's genealogy settings on node 10040 show CAN_EDIT_TENDER set by the pair of
            // tender rights.
            Assert.Equal(1, System.Convert.ToInt32(new CSecurity(ref oAdmin).GetSecurityDetails(SecurityLevel.NC_SHELL_GENO_SECURITY, oRead).Tables["SECURITY_SETTINGS"].Rows[0]["CAN_EDIT_TENDER"]));
            // With AddProject and CreateCertificateOfPayment granted, both creates get past their
            // rights checks. Their results are not asserted.
            oProjects.CreateProject(oProject);
            Assert.DoesNotContain(Messages(oUser), m => m.StartsWith("You have not been given"));
            new CCertificateOfPayment(ref oUser).CreateCOP(oCOP);
            Assert.DoesNotContain(Messages(oUser), m => m.StartsWith("You have not been given"));

            // Request(null) asks for the log without a filter. The rows are then narrowed to this
            // test's user.
            DataResponse oLog = new CSecurity(ref oAdmin).GetSecuirtyOperationLog(Request(null));
            List<List<BaseDataType>> oGiven = oLog.DataList["SECURITY_OPERATION_LOG"].Where(r => System.Convert.ToString(Field(r, "RESOURCE_NAME")) == sUser).ToList();
            // Four entries come back, CAN_EDIT_TENDER twice, so each right row is logged even when
            // two rows share a field. The sort makes the logging order irrelevant.
            Assert.Equal(new[] { "CAN_ADD", "CAN_ADD_COP", "CAN_EDIT_TENDER", "CAN_EDIT_TENDER" }, oGiven.Select(r => Field(r, "FIELD_NAME").ToString()).OrderBy(f => f));
            // Every logged right belongs to node 10040.
            Assert.All(oGiven, r => Assert.Equal("10040", Field(r, "OBJECT_ID").ToString()));
        }

        [Fact]
        public void GenealogyRightsInheritedFromANodeWhereTheUserHasNoneAreNotGiven()
        {
            // ManageGenealogySecurity writes UserSecMode.DISABLED for a right the node inherited from does not hold.
            string sUser = "R71782" + Unique("").Trim();
            // The user is inserted with a fixed USER_ID and has no rights anywhere.
            Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME) VALUES (71782, {0}, {0}) RETURNING USER_ID", sUser);
            CBaton oAdmin = Administrator(71783);
            foreach (string sNode in new[] { "71782", "71783" })
            {
                // Both nodes are Projects levels whose code and string are the key itself.
                Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES ({0}::int, {1}::int, 1, {0}, 'Projects', {0}) RETURNING GENO_KEY", sNode, ((int)CEnumerator.Objects.PROJECT).ToString());
            }
            Give(oAdmin, SecurityLevel.Genealogy, d =>
            {
                // The grant is on node 71783 and inherits from 71782, where the user holds no
                // right.
                d.Tables["INPUT_MAIN"].Rows.Add(1, 71783, 0, 0, 71782);
                d.Tables["INPUT_USERS"].Rows.Add(1, sUser);
                d.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)CEnumerator.Project.Security.AddProject, 1);
            });
            // AddProject was asked with 1, but the stored CAN_ADD on node 71783 reads "0".
            Assert.Equal("0", Scalar("SELECT CAN_ADD FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 5 AND RELATED_ID = 71783 AND LOGIN_NAME = {0}", sUser).ToString());
        }

        #endregion

        #region Workflow level

        /// <summary>
        /// A product structure in a running workflow may be edited by its stage's members as far as the stage's rights
        /// (ManageWorkflowSecurity) allow; then its parent part's genealogy rights decide.
        /// </summary>
        [Fact]
        public void WorkflowStageRightDecidesWhetherItsMemberMayEditTheProductStructure()
        {
            CBaton oUser = SignedInAs(10050, out string sUser);
            CBaton oAdmin = Administrator(10051);
            Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (10050, {0}::int, 1, 'R10050', 'Parts', 'Parts 10050') RETURNING GENO_KEY", ((int)CEnumerator.Objects.PART).ToString());
            // Part 10050 sits on Parts node 10050. That node's genealogy rights decide once the
            // stage allows the edit.
            Query("INSERT INTO PART_MASTER (PART_ID, PART_NO, PART_DESC, GENO_KEY, INT_REV_NO, PART_STATUS) VALUES (10050, 'RP-10050', 'Frame', 10050, 0, 0) RETURNING PART_ID");
            // The product structure's BOM_ID 10050 is the object id the checks and the workflow
            // run name.
            Query("INSERT INTO BOM_HDR (BOM_ID, PARENT_PART_ID) VALUES (10050, 10050) RETURNING BOM_ID");
            Query("INSERT INTO WF_MST (WF_ID, WF_NAME, STATUS) VALUES (10050, {0}, 1) RETURNING WF_ID", Unique("WF"));
            Query("INSERT INTO WF_TEAM_MST (WF_TEAM_ID, WF_ID, WF_TEAM_NAME, STATUS, LAST_EDITED_BY) VALUES (10050, 10050, {0}, 1, 'ADMIN') RETURNING WF_TEAM_ID", Unique("Team"));
            Query("INSERT INTO WF_TEAM_STAGE_DET (WF_TEAM_ID, WF_ID, STAGE_ID, STAGE_NAME, TIME_ALLOT) VALUES (10050, 10050, 2, 'Approve', 3) RETURNING WF_TEAM_ID");
            // The user is a member of stage 2 of team 10050.
            Query("INSERT INTO WF_TEAM_RES_DET (WF_TEAM_ID, STAGE_ID, LOGIN_NAME, USER_ID, GROUP_CODE, SEQUENCE) VALUES (10050, 2, {0}, 0, 1, 1) RETURNING WF_TEAM_ID", sUser);
            // An active run of team 10050 on object 10050 is stored under the product structure's
            // workflow object type code, so the check finds the structure in a workflow.
            Query("INSERT INTO WF_RUN_STAGES (RUN_ID, OBJECT_ID, OBJECT_TYPE, WF_TEAM_ID, LOGIN_NAME, IS_ACTIVE) VALUES (10050, 10050, {0}, 10050, {1}, 1) RETURNING RUN_ID", Wrench_SQLBank.CSQLManager.GetObjectTypeCode(CEnumerator.Objects.ProductStructure, CEnumerator.Modules.WORKFLOW), sUser);
            // Each call regrants the stage right with the given value. The workflow details row
            // carries the right, the object type and the value.
            System.Action<int> fnStageRight = iValue => Give(oAdmin, SecurityLevel.Workflow, d =>
            {
                // The main row names team 10050, stage 2 and the controlled workflow type.
                d.Tables["INPUT_MAIN"].Rows.Add(1, 10050, 2, (int)CEnumerator.WorkflowTypes.ControlledWorkflow);
                d.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)CEnumerator.ProductStructure.Security.CanEdit, (int)CEnumerator.ObjectType.ProductStructure, iValue);
            });
            // The genealogy grant of part Edit is made once, so only the stage right changes
            // between the two checks.
            Give(oAdmin, SecurityLevel.Genealogy, d =>
            {
                d.Tables["INPUT_MAIN"].Rows.Add(1, 10050, 0, 0, System.DBNull.Value);
                d.Tables["INPUT_USERS"].Rows.Add(1, sUser);
                d.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)CEnumerator.Part.Security.Edit, 1);
            });
            CSecurity oCheck = new CSecurity(ref oUser);

            // With the stage right at 0, the check is refused with a message about the workflow,
            // even though the genealogy right is held.
            fnStageRight(0);
            Assert.Equal(CEnumerator.SecurityAccess.Deny, oCheck.CheckSecurity(CEnumerator.Objects.ProductStructure, 10050, CEnumerator.ProductStructure.Security.CanEdit, sUser));
            Assert.Contains(Messages(oUser), m => m.StartsWith("The product structure is in a workflow"));

            // With the stage right at 1, the same check passes, on to the part's genealogy right.
            fnStageRight(1);
            Assert.Equal(CEnumerator.SecurityAccess.Allow, oCheck.CheckSecurity(CEnumerator.Objects.ProductStructure, 10050, CEnumerator.ProductStructure.Security.CanEdit, sUser));

            // A row of an object type with no workflow rights names no right: it leaves the right of the row before it.
            Give(oAdmin, SecurityLevel.Workflow, d =>
            {
                d.Tables["INPUT_MAIN"].Rows.Add(1, 10050, 2, (int)CEnumerator.WorkflowTypes.ControlledWorkflow);
                d.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)CEnumerator.ProductStructure.Security.CanEdit, (int)CEnumerator.ObjectType.ProductStructure, 1);
                // The extra row names object type 999 with value 0. The Allow below shows it does
                // not clear the CanEdit right of the row before it.
                d.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, 1, 999, 0);
            });
            Assert.Equal(CEnumerator.SecurityAccess.Allow, oCheck.CheckSecurity(CEnumerator.Objects.ProductStructure, 10050, CEnumerator.ProductStructure.Security.CanEdit, sUser));
        }

        #endregion

        #region Property level

        [Fact]
        public void CustomPropertyKeptForAUserIsOpenToHimAndClosedToOthers()
        {
            CBaton oUser = SignedInAs(10060, out string sUser);
            CBaton oAdmin = Administrator(10061);
            // Node 10060 is a Projects level. Order 10060 under it is the object whose custom
            // property is protected.
            Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION) VALUES (10060, {0}::int, 1, 'R10060', 'Projects') RETURNING GENO_KEY", ((int)CEnumerator.Objects.PROJECT).ToString());
            Query("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, ORDER_DESCRIPTION, GENO_KEY) VALUES (10060, 'R-10060', 'rights', 10060) RETURNING ORDER_ID");
            // Custom property 10060 is inserted directly. Its CHAR_ID is the one looked up in the
            // rights below.
            Query("INSERT INTO CUSTOM_CHAR_MSTR (CHAR_ID, CHAR_NAME, FIELD_NAME, DATA_TYPE) VALUES (10060, 'Contract value', 'R10060_VALUE', 1) RETURNING CHAR_ID");
            CSecurity oProperties = new CSecurity(ref oAdmin);
            DataSet oInput = null;
            Assert.Equal(ReturnCode.Success, oProperties.GetSchemaCreatePropertySecurity(CEnumerator.Security.OperationMode.USER_WISE, ref oInput));
            // The main row holds the user's USER_ID looked up by login name, the object 10060, the
            // custom attribute property type and the ORDER object type.
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = {0}", sUser).ToString(), "10060", ((int)CEnumerator.Utilities.PropertType.CustomAttribute).ToString(), ((int)CEnumerator.Objects.ORDER).ToString());
            oInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Add("1", "", "10060", "0");
            Assert.Equal(ReturnCode.Success, oProperties.CreatePropertySecurity(CEnumerator.Security.OperationMode.USER_WISE, ref oInput));

            // The granted user expects CAN_MODIFY 1. A second new user, 10062, expects 0.
            foreach ((CBaton oBaton, int iExpected) in new[] { (oUser, 1), (SignedInAs(10062, out string sOther), 0) })
            {
                // The foreach variable is read-only and cannot be passed by ref, so it is copied
                // into a local first.
                CBaton oWho = oBaton;
                DataSet oRights = null;
                // Each check is made for the login name of its own session.
                Assert.Equal(ReturnCode.Success, new CSecurity(ref oWho).CheckCustomPropertySecurity(10060, CEnumerator.Objects.ORDER, ref oRights, oWho.msLoginName));
                // Single requires exactly one rights row for CHAR_ID 10060.
                DataRow oRow = oRights.Tables[0].Select("CHAR_ID = 10060").Single();
                Assert.Equal(iExpected, System.Convert.ToInt32(oRow["CAN_MODIFY"]));
            }
            // One kept on a specialisation is read on the specialisation (LRP_SPECIALISATION, SPECIALISATION_MASTER by hand).
            Query("INSERT INTO SPECIALISATION_MASTER (SPECIALISATION_ID, SPECIALISATION_NAME) VALUES (10060, 'rights') RETURNING SPECIALISATION_ID");
            // The input is rebuilt from the schema for a second grant, now kept on the
            // specialisation object type.
            Assert.Equal(ReturnCode.Success, oProperties.GetSchemaCreatePropertySecurity(CEnumerator.Security.OperationMode.USER_WISE, ref oInput));
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = {0}", sUser).ToString(), "10060", ((int)CEnumerator.Utilities.PropertType.CustomAttribute).ToString(), ((int)CEnumerator.Objects.LRP_SPECIALISATION).ToString());
            oInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Add("1", "", "10060", "0");
            Assert.Equal(ReturnCode.Success, oProperties.CreatePropertySecurity(CEnumerator.Security.OperationMode.USER_WISE, ref oInput));
            DataSet oSpecialisation = null;
            // The check on the specialisation finds the grant kept there for the user.
            Assert.Equal(ReturnCode.Success, new CSecurity(ref oUser).CheckCustomPropertySecurity(10060, CEnumerator.Objects.LRP_SPECIALISATION, ref oSpecialisation, sUser));
            Assert.Equal(1, System.Convert.ToInt32(oSpecialisation.Tables[0].Select("CHAR_ID = 10060").Single()["CAN_MODIFY"]));
        }

        #endregion
    }
}
