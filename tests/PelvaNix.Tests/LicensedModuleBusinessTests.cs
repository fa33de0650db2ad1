/*
 * Tests that call the risk, defect and cost business classes directly against the test database.
 * Each test signs a session in with SignedIn or PlanningTests.SignedInAs and seeds rows with raw
 * SQL. It then calls the business method with a baton passed by ref and checks the ReturnCode, the
 * messages the call left on that baton, and the rows read back through the module's own Get
 * methods or a TestSession scalar query. The baton gathers messages across calls, so tests clear
 * Messages before asserting an exact message list. Each test uses its own login, order and master
 * ids.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Cost;
using Wrench_DataContract.DefectManagement;
using Wrench_DataContract.RiskManagement;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Licensed modules behind the check: a session opened as Login does once its seat is allotted,
    /// ManageLogin without a module, and the licensed modules' business classes called directly.
    /// </summary>
    public class LicensedModuleBusinessTests
    {
        #region Helpers

        /// <summary>
        /// Opens a session for the login through TestSession.Open and hands its token to
        /// ManageLogin on a fresh baton. It asserts Success, so a failed sign-in stops the test
        /// here. The baton that comes back is the context every business class below is built on.
        /// </summary>
        private static CBaton SignedIn(int iLoginId)
        {
            CBaton oBaton = new CBaton();
            // Passed by ref only because ManageLogin asks for it; whatever the call sets is not
            // read.
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return oBaton;
        }

        /// <summary>
        /// Joins every message text on the baton with " | ". It gives an empty string when there
        /// are none. It is used as the failure text of Assert.True, so a refused call shows its
        /// reasons.
        /// </summary>
        private static string Messages(CBaton oBaton)
        {
            return string.Join(" | ", oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>Grants ADMIN the Edit right on risks at master level, which CreateRisk checks.</summary>
        private static void GrantRiskEdit(CBaton oBaton)
        {
            // Does the same as GrantEdit(oBaton, Objects.Risk). The grant names the login ADMIN
            // and is written through the given baton.
            TestSession.GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.Risk, "ADMIN", (int)CEnumerator.Masters.Security.Edit);
        }

        /// <summary>Adds an order (project) row for the module to work on.</summary>
        private static void Order(int iOrderId, string sOrderNo)
        {
            // Uses a baton of its own, and the return of ExecuteSQL is not checked, so a failed
            // insert shows only through later asserts.
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL
            {
                // The placeholders take the Parameter values in order. Order(985001, "T-RISK-1")
                // writes ORDER_ID 985001, ORDER_NO "T-RISK-1" and the description "T-RISK-1
                // project".
                Query = "INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, ORDER_DESCRIPTION) VALUES ({0}, {1}, {2})",
                Parameter = new List<string> { iOrderId.ToString(), sOrderNo, sOrderNo + " project" }
            } });
        }

        /// <summary>The Edit right on an object type, granted to ADMIN at master level as ManageSecurity grants it.</summary>
        private static void GrantEdit(CBaton oBaton, CEnumerator.Objects eObject)
        {
            // The right is given on the object type's master item, so it covers every object of
            // that type, not one record.
            TestSession.GrantOnMasterItem(oBaton, (int)eObject, "ADMIN", (int)CEnumerator.Masters.Security.Edit);
        }

        private static List<Dictionary<string, object>> Rows(DataResponse oResponse, string sTable)
        {
            return oResponse.DataList[sTable].Select(r => r.ToDictionary(f => f.FieldName, f => f.Value)).ToList();
        }

        #endregion

        #region Risk (the registers are made as the project creation makes them, SKIP_EDIT_SECURITY = 1, but the first)

        /// <summary>Without SKIP_EDIT_SECURITY (as from the UI) a register asks the Create right on risk objects.</summary>
        [Fact]
        public void CreatedRiskRegisterIsInTheRegisterList()
        {
            // The admin session sets up the order and later grants the right; the second user is
            // the one refused.
            CBaton oBaton = SignedIn(9850);
            Order(985001, "T-RISK-1");
            // The register below sets no SKIP_EDIT_SECURITY, so this user's Create right on risk
            // objects is checked.
            CBaton oUser = PlanningTests.SignedInAs(81500, out string sUser, true);
            CRiskManagement oRisk = new CRiskManagement(ref oUser);
            RiskRegister oRegister = new RiskRegister { ORDER_ID = 985001, RISK_REGISTER_REF_NO = "T-RBS-1", RISK_REGISTER_REMARKS = "Site risks" };
            // The user holds no Create right yet, so the register is refused with the add-right
            // message.
            Assert.Equal(ReturnCode.Failure, oRisk.CreateRiskRegister(oRegister));
            Assert.Contains("You have not been given the right to add on risk objects.", Messages(oUser));

            // The grant is written through the admin baton but names the second user, so oRisk,
            // built on oUser, now passes the check.
            TestSession.GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.Risk, sUser, (int)CEnumerator.Masters.Security.Create);
            Assert.True(oRisk.CreateRiskRegister(oRegister) == ReturnCode.Success, Messages(oUser));
            Assert.True(oRegister.RISK_REGISTER_ID > 0);

            // An empty DataRequest lists every register, those of other tests included, so the row
            // is picked by its id.
            DataResponse oList = oRisk.GetRiskRegisterList(new DataRequest());
            Assert.NotNull(oList);
            // Assert.Single with a predicate fails if no row or more than one row has this id.
            Dictionary<string, object> oRow = Assert.Single(Rows(oList, "RISK_REGISTER_LIST"), r => System.Convert.ToInt32(r["RISK_REGISTER_ID"]) == oRegister.RISK_REGISTER_ID);
            Assert.Equal("T-RBS-1", oRow["RISK_REGISTER_REF_NO"]);
            Assert.Equal(985001, System.Convert.ToInt32(oRow["ORDER_ID"]));
            Assert.Equal("Site risks", oRow["RISK_REGISTER_REMARKS"]);
        }

        /// <summary>
        /// Order 985101 is never inserted. SKIP_EDIT_SECURITY lets the call pass the right check,
        /// so the order check alone refuses it.
        /// </summary>
        [Fact]
        public void RiskRegisterOfAnUnknownOrderIsRefusedAndNotWritten()
        {
            CBaton oBaton = SignedIn(9851);
            CRiskManagement oRisk = new CRiskManagement(ref oBaton);
            RiskRegister oRegister = new RiskRegister { ORDER_ID = 985101, RISK_REGISTER_REF_NO = "T-RBS-2", SKIP_EDIT_SECURITY = 1 };

            Assert.Equal(ReturnCode.Failure, oRisk.CreateRiskRegister(oRegister));
            // The id stays null, so a refused create writes nothing back into the request.
            Assert.Null(oRegister.RISK_REGISTER_ID);
            Assert.Contains("The order does not exist.", oBaton.Messages.Select(m => m.Message));
            CBaton oCheck = new CBaton();
            DataSet oWhere = new DataSet();
            // MakeParm builds a where clause RISK_REGISTER_REF_NO = 'T-RBS-2' into the DataSet,
            // and GetRowCount counts the matching rows. Zero shows the register was not written.
            Wrench_SQLBank.CSQLManager.MakeParm(ref oWhere, "RISK_REGISTER_REF_NO", CEnumerator.DBManager.DataTypes.String, "T-RBS-2", CEnumerator.DBManager.DBOperators.Equal);
            Assert.Equal(0, new CDBManager(ref oCheck).GetRowCount("RISK_REGISTER", "RISK_REGISTER_ID", oWhere));
        }

        /// <summary>
        /// UpdateRiskRegister and RemoveRiskRegister ask Risk.Security.Modify, the Edit right on risk objects: an update is
        /// refused without it; with it a register's remarks are updated, read back by GetRiskRegisterList, and another register is removed.
        /// </summary>
        [Fact]
        public void RiskRegistersAreUpdatedAndRemovedWithTheEditRight()
        {
            // Two orders, so each register has its own; one is kept and updated, the other is
            // removed with a risk on it.
            CBaton oBaton = SignedIn(67624);
            Order(676240, "T-RISK-67624");
            Order(676241, "T-RISK-67625");
            CRiskManagement oRisk = new CRiskManagement(ref oBaton);
            RiskRegister oKept = new RiskRegister { ORDER_ID = 676240, RISK_REGISTER_REF_NO = "T-RBS-67624A", SKIP_EDIT_SECURITY = 1 };
            RiskRegister oRemoved = new RiskRegister { ORDER_ID = 676241, RISK_REGISTER_REF_NO = "T-RBS-67624B", SKIP_EDIT_SECURITY = 1 };
            Assert.True(oRisk.CreateRiskRegister(oKept) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oRisk.CreateRiskRegister(oRemoved) == ReturnCode.Success, Messages(oBaton));
            // Clears CAN_EDIT on ADMIN's level 9 row for the Risk object id, taking away the Edit
            // right that SignedIn gives, so the update below is refused.
            TestSession.Query("UPDATE SECURITY_RIGHTS SET CAN_EDIT = 0 WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0}::int AND LOGIN_NAME = 'ADMIN' RETURNING RELATED_ID", ((int)CEnumerator.Objects.Risk).ToString());
            // The update names only the register id and the new remarks; ORDER_ID and the
            // reference number are not sent.
            RiskRegister oUpdate = new RiskRegister { RISK_REGISTER_ID = oKept.RISK_REGISTER_ID, RISK_REGISTER_REMARKS = "Checked" };
            Assert.NotEqual(ReturnCode.Success, oRisk.UpdateRiskRegister(oUpdate));
            // Only part of the message is matched, through the joined text.
            Assert.Contains("the right to edit", Messages(oBaton));

            // Gives the Edit right back, so the update, CreateRisk and the removal below pass
            // their checks.
            GrantEdit(oBaton, CEnumerator.Objects.Risk);
            // A risk needs a category of RISK_CATEGORY_MASTER; 67624 is made for this test.
            TestSession.Query("INSERT INTO RISK_CATEGORY_MASTER (RISK_CATEGORY_ID, RISK_CATEGORY_CODE, RISK_CATEGORY_DESC) VALUES (67624, 'SITE', 'Site risks') RETURNING RISK_CATEGORY_ID");
            // The risk sits on the register that will be removed, so the removal has to take a
            // register that still holds a risk.
            RiskDetail oGone = new RiskDetail { risk = new Risk { RISK_REGISTER_ID = oRemoved.RISK_REGISTER_ID, RISK_NUMBER = "R-1", RISK_NAME = "Flooding", RISK_CATEGORY_ID = 67624 } };
            Assert.True(oRisk.CreateRisk(oGone) == ReturnCode.Success, Messages(oBaton));
            oBaton.Messages.Clear();
            // The kept register now has its creation log and this update log, the 2 counted in the
            // first half of the scalar check below.
            Assert.True(oRisk.UpdateRiskRegister(oUpdate) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oRisk.RemoveRiskRegister(new RiskRegister { RISK_REGISTER_ID = oRemoved.RISK_REGISTER_ID }) == ReturnCode.Success, Messages(oBaton));
            // Both are logged on their register (they log it as Objects.RISK_MANAGEMENT), and the removal of its risk is kept.
            Assert.Empty(oBaton.Messages);
            // The removed register keeps only the log of its removal; it and its risk are gone from the lists.
            Assert.Equal("2 1", TestSession.Scalar("SELECT count(*) FILTER (WHERE RISK_REGISTER_ID = {0}) || ' ' || count(*) FILTER (WHERE RISK_REGISTER_ID = {1}) FROM RISK_REGISTER_OPERATION_LOG", oKept.RISK_REGISTER_ID.ToString(), oRemoved.RISK_REGISTER_ID.ToString()));
            // The register's detail row for the risk is gone too, not only the header.
            Assert.Equal("0", TestSession.Scalar("SELECT count(*) || '' FROM RISK_REGISTER_DTL WHERE RISK_ID = {0}", oGone.risk.RISK_ID.ToString()));
            // The register list is read once and checked twice: the removed register is absent and
            // the kept one shows the new remarks.
            List<Dictionary<string, object>> oList = Rows(oRisk.GetRiskRegisterList(new DataRequest()), "RISK_REGISTER_LIST");
            Assert.DoesNotContain(oList, r => System.Convert.ToInt32(r["RISK_REGISTER_ID"]) == oRemoved.RISK_REGISTER_ID);
            Assert.Equal("Checked", Assert.Single(oList, r => System.Convert.ToInt32(r["RISK_REGISTER_ID"]) == oKept.RISK_REGISTER_ID)["RISK_REGISTER_REMARKS"]);
            oBaton.Messages.Clear();
            // Register id -1 matches no row, so the existence check refuses the update with its
            // own message.
            Assert.NotEqual(ReturnCode.Success, oRisk.UpdateRiskRegister(new RiskRegister { RISK_REGISTER_ID = -1, RISK_REGISTER_REMARKS = "Checked" }));
            Assert.Contains("The risk register does not exist.", Messages(oBaton));
        }

        /// <summary>Risks on a register are created and read back by GetRiskDetails; a repeated risk number is refused.</summary>
        [Fact]
        public void RisksOnARegisterAreCreatedAndReadBack()
        {
            // Signs in, makes an order and a risk category; every later call in this test works on
            // the one register made here.
            CBaton oBaton = SignedIn(60601);
            Order(606001, "T-RISK-3");
            TestSession.Query("INSERT INTO RISK_CATEGORY_MASTER (RISK_CATEGORY_ID, RISK_CATEGORY_CODE, RISK_CATEGORY_DESC) VALUES (60601, 'SITE', 'Site risks') RETURNING RISK_CATEGORY_ID");
            CRiskManagement oRisk = new CRiskManagement(ref oBaton);
            RiskRegister oRegister = new RiskRegister { ORDER_ID = 606001, RISK_REGISTER_REF_NO = "T-RBS-3", SKIP_EDIT_SECURITY = 1 };
            Assert.True(oRisk.CreateRiskRegister(oRegister) == ReturnCode.Success, Messages(oBaton));
            // A successful create leaves no message on the baton.
            Assert.Empty(oBaton.Messages);
            // OBJECT_ID = RISK_REGISTER_ID keeps only log rows about the register itself: its
            // creation writes one.
            Assert.Equal("1", TestSession.Scalar("SELECT count(*) || '' FROM RISK_REGISTER_OPERATION_LOG WHERE RISK_REGISTER_ID = {0} AND OBJECT_ID = RISK_REGISTER_ID", oRegister.RISK_REGISTER_ID.ToString()));

            // CreateRisk checks the Edit right on risk objects, which ADMIN is given here at
            // master level.
            GrantRiskEdit(oBaton);
            oBaton.Messages.Clear();
            RiskDetail oFlood = new RiskDetail { risk = new Risk { RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID, RISK_NUMBER = "R-1", RISK_NAME = "Flooding", RISK_DESC = "Basement floods", RISK_CATEGORY_ID = 60601 } };
            Assert.True(oRisk.CreateRisk(oFlood) == ReturnCode.Success, Messages(oBaton));
            // A risk source row, so the second risk can name RISK_SOURCE_ID 67401 and have it read
            // back.
            TestSession.Query("INSERT INTO RISK_SOURCE_MASTER (RISK_SOURCE_ID, RISK_SOURCE_CODE) VALUES (67401, 'LIFTING') RETURNING RISK_SOURCE_ID");
            RiskDetail oCrane = new RiskDetail { risk = new Risk { RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID, RISK_NUMBER = "R-2", RISK_NAME = "Crane failure", RISK_CATEGORY_ID = 60601, RISK_SOURCE_ID = 67401 } };
            Assert.True(oRisk.CreateRisk(oCrane) == ReturnCode.Success, Messages(oBaton));
            // Each created risk gets its own RISK_ID, written back into the Risk object.
            Assert.NotEqual(oFlood.risk.RISK_ID, oCrane.risk.RISK_ID);
            Assert.Empty(oBaton.Messages);
            // Creating the crane risk writes one row of RISK_OPERATION_LOG for it.
            Assert.Equal("1", TestSession.Scalar("SELECT count(*) || '' FROM RISK_OPERATION_LOG WHERE RISK_ID = {0}", oCrane.risk.RISK_ID.ToString()));
            // GetRiskDetails takes the risk id as a long PROPERTY_VALUE; its RISK_PROPERTIES table
            // holds the one row of that risk.
            Assert.Equal("Basement floods", Assert.Single(Rows(oRisk.GetRiskDetails(new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "RISK_ID", PROPERTY_VALUE = (long)oFlood.risk.RISK_ID } } }), "RISK_PROPERTIES"))["RISK_DESC"]);
            Dictionary<string, object> oCraneRow = Assert.Single(Rows(oRisk.GetRiskDetails(new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "RISK_ID", PROPERTY_VALUE = (long)oCrane.risk.RISK_ID } } }), "RISK_PROPERTIES"));
            Assert.Equal("Crane failure", oCraneRow["RISK_NAME"]);
            Assert.Equal(67401, System.Convert.ToInt32(oCraneRow["RISK_SOURCE_ID"]));

            oBaton.Messages.Clear();
            // R-1 is already used in this register, so the repeat is refused. The array compare
            // checks that this is the only message.
            Assert.NotEqual(ReturnCode.Success, oRisk.CreateRisk(new RiskDetail { risk = new Risk { RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID, RISK_NUMBER = "R-1", RISK_NAME = "Flooding again", RISK_CATEGORY_ID = 60601 } }));
            Assert.Equal(new[] { "A risk of this number already exists in the register." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // Source 67419 is not in RISK_SOURCE_MASTER, so the risk is refused before it is
            // written.
            Assert.NotEqual(ReturnCode.Success, oRisk.CreateRisk(new RiskDetail { risk = new Risk { RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID, RISK_NUMBER = "R-9", RISK_NAME = "Unknown source", RISK_CATEGORY_ID = 60601, RISK_SOURCE_ID = 67419 } }));
            Assert.Equal(new[] { "The risk source does not exist." }, oBaton.Messages.Select(m => m.Message));

            oBaton.Messages.Clear();
            // One request for the flood risk, reused by every read below.
            DataRequest oFloodId = new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "RISK_ID", PROPERTY_VALUE = (long)oFlood.risk.RISK_ID } } };
            // The update sends the description and category but no name or number; the read back
            // checks the description alone.
            Assert.True(oRisk.UpdateRisk(new RiskDetail { risk = new Risk { RISK_ID = oFlood.risk.RISK_ID, RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID, RISK_DESC = "Basement and pit flood", RISK_CATEGORY_ID = 60601 } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Basement and pit flood", Assert.Single(Rows(oRisk.GetRiskDetails(oFloodId), "RISK_PROPERTIES"))["RISK_DESC"]);
            Assert.Empty(oBaton.Messages);
            // After its creation and this update the flood risk has exactly one log row of type
            // ADD_LOG_ENTRY.
            Assert.Equal("1", TestSession.Scalar("SELECT count(*) || '' FROM RISK_OPERATION_LOG WHERE RISK_ID = {0} AND OPERATION_TYPE = {1}", oFlood.risk.RISK_ID.ToString(), ((int)UserActions.ADD_LOG_ENTRY).ToString()));
            // 1 January 2001 is in the past whatever day the test runs, so the due-date check
            // refuses this update.
            Assert.NotEqual(ReturnCode.Success, oRisk.UpdateRisk(new RiskDetail { risk = new Risk { RISK_ID = oFlood.risk.RISK_ID, RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID, RISK_DUE_DATE = new System.DateTime(2001, 1, 1) } }));
            Assert.Equal(new[] { "The due date of the risk is in the past." }, oBaton.Messages.Select(m => m.Message));

            oBaton.Messages.Clear();
            // CreateRiskAction fills RISK_ACTION_ID into oPumps.riskAction, which later calls use
            // to name the action.
            RiskActionDetail oPumps = new RiskActionDetail { riskAction = new RiskAction { RISK_ID = oFlood.risk.RISK_ID, RISK_ACTION_NAME = "Install pumps", RISK_ACTION_DESC = "Two sump pumps" } };
            Assert.True(oRisk.CreateRiskAction(oPumps) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oRisk.CreateRiskAction(new RiskActionDetail { riskAction = new RiskAction { RISK_ID = oFlood.risk.RISK_ID, RISK_ACTION_NAME = "Raise barriers" } }) == ReturnCode.Success, Messages(oBaton));
            // The actions come back in the order they were made: pumps first, then barriers.
            Assert.Equal(new object[] { "Install pumps", "Raise barriers" }, Rows(oRisk.GetRiskDetails(oFloodId), "RISK_ACTION").Select(r => r["RISK_ACTION_NAME"]));
            // The update names the action by RISK_ACTION_ID and changes only its description.
            Assert.True(oRisk.UpdateRiskAction(new RiskActionDetail { riskAction = new RiskAction { RISK_ACTION_ID = oPumps.riskAction.RISK_ACTION_ID, RISK_ID = oFlood.risk.RISK_ID, RISK_ACTION_DESC = "Three sump pumps" } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Three sump pumps", Rows(oRisk.GetRiskDetails(oFloodId), "RISK_ACTION")[0]["RISK_ACTION_DESC"]);
            Assert.Empty(oBaton.Messages);
            // Two log rows of object type 536 name the pumps action, one for each call on it so
            // far: its creation and its update.
            Assert.Equal("2", TestSession.Scalar("SELECT count(*) || '' FROM RISK_OPERATION_LOG WHERE RISK_ID = {0} AND OBJECT_ID = {1} AND OBJECT_TYPE = 536", oFlood.risk.RISK_ID.ToString(), oPumps.riskAction.RISK_ACTION_ID.ToString()));
            // The barriers action already exists on this risk, so a second of that name is refused
            // with ReturnCode.Failure.
            Assert.Equal(ReturnCode.Failure, oRisk.CreateRiskAction(new RiskActionDetail { riskAction = new RiskAction { RISK_ID = oFlood.risk.RISK_ID, RISK_ACTION_NAME = "Raise barriers" } }));
            Assert.Equal(new[] { "An action of this name already exists for the risk." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // A RiskActionDetail with no riskAction is refused before any lookup.
            Assert.Equal(ReturnCode.Failure, oRisk.CreateRiskAction(new RiskActionDetail()));
            Assert.Equal(new[] { "The risk action details are missing." }, oBaton.Messages.Select(m => m.Message));
            // Neither refused create wrote an action: the count stays at two.
            Assert.Equal(2, Rows(oRisk.GetRiskDetails(oFloodId), "RISK_ACTION").Count);

            // ManageRiskActionee adds (17) and removes (18) actionees; a user already an actionee is refused. Responses are added (24).
            oBaton.Messages.Clear();
            // oPumps.riskAction still carries the id from its creation, so it names the action
            // here; user 1 is added as its actionee.
            Assert.True(oRisk.ManageRiskActionee(new RiskActionDetail { riskAction = oPumps.riskAction, riskActionee = new List<RiskActionee> { new RiskActionee { ACTIONEE = 1, OPERATION_ID = 17 } } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(1, System.Convert.ToInt32(Assert.Single(Rows(oRisk.GetRiskDetails(oFloodId), "RISK_ACTIONEE_DTL"))["ACTIONEE"]));
            // The same user and operation again hits the duplicate check.
            Assert.NotEqual(ReturnCode.Success, oRisk.ManageRiskActionee(new RiskActionDetail { riskAction = oPumps.riskAction, riskActionee = new List<RiskActionee> { new RiskActionee { ACTIONEE = 1, OPERATION_ID = 17 } } }));
            Assert.Equal(new[] { "The user is already an actionee of the risk action." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // The removal takes away the one actionee, so the table reads back empty.
            Assert.True(oRisk.ManageRiskActionee(new RiskActionDetail { riskAction = oPumps.riskAction, riskActionee = new List<RiskActionee> { new RiskActionee { ACTIONEE = 1, OPERATION_ID = 18 } } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Empty(Rows(oRisk.GetRiskDetails(oFloodId), "RISK_ACTIONEE_DTL"));
            // ManageRiskNotify adds (19) a user to notify of an action; an unknown user is refused.
            Assert.NotEqual(ReturnCode.Success, oRisk.ManageRiskNotify(new RiskActionDetail { riskAction = oPumps.riskAction, riskNotify = new List<RiskNotify> { new RiskNotify { NOTIFY_USER_ID = 64799, OPERATION_ID = 19 } } }));
            Assert.Equal(new[] { "A user to notify does not exist." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            Assert.True(oRisk.ManageRiskNotify(new RiskActionDetail { riskAction = oPumps.riskAction, riskNotify = new List<RiskNotify> { new RiskNotify { NOTIFY_USER_ID = 1, OPERATION_ID = 19 } } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(1, System.Convert.ToInt32(Assert.Single(Rows(oRisk.GetRiskDetails(oFloodId), "RISK_NOTIFY_DTL"))["NOTIFY_USER_ID"]));
            // On an action with users to notify (NOTIFICATION_TYPE a tinyint, read as a byte): the same user and type again is refused; removing (20) it leaves none.
            Assert.NotEqual(ReturnCode.Success, oRisk.ManageRiskNotify(new RiskActionDetail { riskAction = oPumps.riskAction, riskNotify = new List<RiskNotify> { new RiskNotify { NOTIFY_USER_ID = 1, NOTIFICATION_TYPE = 1, OPERATION_ID = 19 } } }));
            Assert.Equal(new[] { "A user is already notified of the risk action this way." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // Removal names both the user and the type, and leaves no notify row for the action.
            Assert.True(oRisk.ManageRiskNotify(new RiskActionDetail { riskAction = oPumps.riskAction, riskNotify = new List<RiskNotify> { new RiskNotify { NOTIFY_USER_ID = 1, NOTIFICATION_TYPE = 1, OPERATION_ID = 20 } } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Empty(Rows(oRisk.GetRiskDetails(oFloodId), "RISK_NOTIFY_DTL"));
            // One user notified by two types at once; one of them taken off and given again in one request.
            Assert.True(oRisk.ManageRiskNotify(new RiskActionDetail { riskAction = oPumps.riskAction, riskNotify = new List<RiskNotify> { new RiskNotify { NOTIFY_USER_ID = 1, NOTIFICATION_TYPE = 1, OPERATION_ID = 19 }, new RiskNotify { NOTIFY_USER_ID = 1, NOTIFICATION_TYPE = 2, OPERATION_ID = 19 } } }) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oRisk.ManageRiskNotify(new RiskActionDetail { riskAction = oPumps.riskAction, riskNotify = new List<RiskNotify> { new RiskNotify { NOTIFY_USER_ID = 1, NOTIFICATION_TYPE = 2, OPERATION_ID = 20 }, new RiskNotify { NOTIFY_USER_ID = 1, NOTIFICATION_TYPE = 2, OPERATION_ID = 19 } } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(2, Rows(oRisk.GetRiskDetails(oFloodId), "RISK_NOTIFY_DTL").Count);
            // Adds two responses (24); they are read back in the order given.
            Assert.True(oRisk.ManageRiskRegisterResponseDetails(new RiskDetail { risk = oFlood.risk, riskRegisterResponseDetails = new List<RiskRegisterResponseDetails> { new RiskRegisterResponseDetails { RISK_RESPONSE = "Pump out", OPERATION_ID = 24 }, new RiskRegisterResponseDetails { RISK_RESPONSE = "Seal walls", OPERATION_ID = 24 } } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new object[] { "Pump out", "Seal walls" }, Rows(oRisk.GetRiskDetails(oFloodId), "RISK_RESPONSE_DTL").Select(r => r["RISK_RESPONSE"]));
            // The responses are read again for their generated ids, which the update, removal and
            // creator change below name.
            List<Dictionary<string, object>> oResponses = Rows(oRisk.GetRiskDetails(oFloodId), "RISK_RESPONSE_DTL");
            // In one request the first response is updated (26) to a new text and the second is
            // removed (25), leaving one.
            Assert.True(oRisk.ManageRiskRegisterResponseDetails(new RiskDetail { risk = oFlood.risk, riskRegisterResponseDetails = new List<RiskRegisterResponseDetails> { new RiskRegisterResponseDetails { RISK_REGISTER_RESPONSE_ID = System.Convert.ToInt32(oResponses[0]["RISK_REGISTER_RESPONSE_ID"]), RISK_RESPONSE = "Pump out twice", OPERATION_ID = 26 }, new RiskRegisterResponseDetails { RISK_REGISTER_RESPONSE_ID = System.Convert.ToInt32(oResponses[1]["RISK_REGISTER_RESPONSE_ID"]), OPERATION_ID = 25 } } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new object[] { "Pump out twice" }, Rows(oRisk.GetRiskDetails(oFloodId), "RISK_RESPONSE_DTL").Select(r => r["RISK_RESPONSE"]));
            // A response another user created is not removed (25): only its creator may.
            TestSession.Query("UPDATE RISK_REGISTER_RESPONSE_DTL SET CREATED_BY = -5 WHERE RISK_REGISTER_RESPONSE_ID = {0}::int", oResponses[0]["RISK_REGISTER_RESPONSE_ID"].ToString());
            Assert.NotEqual(ReturnCode.Success, oRisk.ManageRiskRegisterResponseDetails(new RiskDetail { risk = oFlood.risk, riskRegisterResponseDetails = new List<RiskRegisterResponseDetails> { new RiskRegisterResponseDetails { RISK_REGISTER_RESPONSE_ID = System.Convert.ToInt32(oResponses[0]["RISK_REGISTER_RESPONSE_ID"]), OPERATION_ID = 25 } } }));
            Assert.Equal(new[] { "Only the creator of a risk response can remove it." }, oBaton.Messages.Select(m => m.Message));
            // The refused removal left the response in place.
            Assert.Single(Rows(oRisk.GetRiskDetails(oFloodId), "RISK_RESPONSE_DTL"));
            oBaton.Messages.Clear();
            // An empty response list is refused with the risk-details message.
            Assert.NotEqual(ReturnCode.Success, oRisk.ManageRiskRegisterResponseDetails(new RiskDetail { risk = oFlood.risk, riskRegisterResponseDetails = new List<RiskRegisterResponseDetails>() }));
            Assert.Equal(new[] { "The risk details are missing." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // ManageRiskConsequenceAnalysis adds (12), updates (13) and removes (14) consequences of the master; an unknown consequence is refused.
            TestSession.Query("INSERT INTO RISK_CONSEQUENCE_MASTER (RISK_CONSEQUENCE_ID, RISK_CONSEQUENCE_CODE) VALUES (60601, 'DELAY'), (60602, 'COST') RETURNING RISK_CONSEQUENCE_ID");
            Assert.True(oRisk.ManageRiskConsequenceAnalysis(new RiskDetail { risk = oFlood.risk, riskConsequenseAnalysis = new List<RiskConsequenceAnalysis> { new RiskConsequenceAnalysis { RISK_CONSEQUENCE_ID = 60601, WORST_CONSEQUENCE_VALUE = "4 weeks", OPERATION_ID = 12 }, new RiskConsequenceAnalysis { RISK_CONSEQUENCE_ID = 60602, WORST_CONSEQUENCE_VALUE = "50000", OPERATION_ID = 12 } } }) == ReturnCode.Success, Messages(oBaton));
            List<Dictionary<string, object>> oConsequences = Rows(oRisk.GetRiskDetails(oFloodId), "RISK_CONSEQUENCE_ANALYSIS");
            Assert.Equal(new object[] { "4 weeks", "50000" }, oConsequences.Select(r => r["WORST_CONSEQUENCE_VALUE"]));
            int iDelay = System.Convert.ToInt32(oConsequences[0]["RISK_CONSEQUENCE_ANALYSIS_ID"]), iCost = System.Convert.ToInt32(oConsequences[1]["RISK_CONSEQUENCE_ANALYSIS_ID"]);
            Assert.True(oRisk.ManageRiskConsequenceAnalysis(new RiskDetail { risk = oFlood.risk, riskConsequenseAnalysis = new List<RiskConsequenceAnalysis> { new RiskConsequenceAnalysis { RISK_CONSEQUENCE_ANALYSIS_ID = iDelay, RISK_CONSEQUENCE_ID = 60601, NET_CONSEQUENCE_VALUE = "1 week", OPERATION_ID = 13 }, new RiskConsequenceAnalysis { RISK_CONSEQUENCE_ANALYSIS_ID = iCost, OPERATION_ID = 14 } } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("1 week", Assert.Single(Rows(oRisk.GetRiskDetails(oFloodId), "RISK_CONSEQUENCE_ANALYSIS"))["NET_CONSEQUENCE_VALUE"]);
            // Consequence 60699 is not in RISK_CONSEQUENCE_MASTER, so the add is refused.
            Assert.NotEqual(ReturnCode.Success, oRisk.ManageRiskConsequenceAnalysis(new RiskDetail { risk = oFlood.risk, riskConsequenseAnalysis = new List<RiskConsequenceAnalysis> { new RiskConsequenceAnalysis { RISK_CONSEQUENCE_ID = 60699, OPERATION_ID = 12 } } }));
            Assert.Equal(new[] { "A risk consequence given does not exist." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            oBaton.Messages.Clear();
            // Action id -1 matches no action, so the update is refused.
            Assert.NotEqual(ReturnCode.Success, oRisk.UpdateRiskAction(new RiskActionDetail { riskAction = new RiskAction { RISK_ACTION_ID = -1, RISK_ID = oFlood.risk.RISK_ID, RISK_ACTION_DESC = "Nowhere" } }));
            Assert.Equal(new[] { "The risk action does not exist." }, oBaton.Messages.Select(m => m.Message));

            // RemoveRiskAction: an action added as closed is removed and logged; an unknown one is refused.
            oBaton.Messages.Clear();
            // ADD_AS_CLOSED = 1 makes the action start closed; with pumps and barriers there are
            // now three.
            RiskActionDetail oOldBarrier = new RiskActionDetail { riskAction = new RiskAction { RISK_ID = oFlood.risk.RISK_ID, RISK_ACTION_NAME = "Old barrier", ADD_AS_CLOSED = 1 } };
            Assert.True(oRisk.CreateRiskAction(oOldBarrier) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(3, Rows(oRisk.GetRiskDetails(oFloodId), "RISK_ACTION").Count);
            oBaton.Messages.Clear();
            // The removal names both the action and its risk; success leaves no message.
            Assert.True(oRisk.RemoveRiskAction(new RiskActionDetail { riskAction = new RiskAction { RISK_ACTION_ID = oOldBarrier.riskAction.RISK_ACTION_ID, RISK_ID = oFlood.risk.RISK_ID } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Empty(oBaton.Messages);
            Assert.Equal(new object[] { "Install pumps", "Raise barriers" }, Rows(oRisk.GetRiskDetails(oFloodId), "RISK_ACTION").Select(r => r["RISK_ACTION_NAME"]));
            // The removal is logged on the risk as operation type 8, with the removed action as
            // OBJECT_ID.
            Assert.Equal("1", TestSession.Scalar("SELECT count(*) || '' FROM RISK_OPERATION_LOG WHERE RISK_ID = {0} AND OPERATION_TYPE = 8 AND OBJECT_ID = {1}", oFlood.risk.RISK_ID.ToString(), oOldBarrier.riskAction.RISK_ACTION_ID.ToString()));
            // The pumps action, which still has notify rows from above, is removed as well,
            // leaving only the barriers action.
            Assert.True(oRisk.RemoveRiskAction(new RiskActionDetail { riskAction = new RiskAction { RISK_ACTION_ID = oPumps.riskAction.RISK_ACTION_ID, RISK_ID = oFlood.risk.RISK_ID } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new object[] { "Raise barriers" }, Rows(oRisk.GetRiskDetails(oFloodId), "RISK_ACTION").Select(r => r["RISK_ACTION_NAME"]));
            Assert.NotEqual(ReturnCode.Success, oRisk.RemoveRiskAction(new RiskActionDetail { riskAction = new RiskAction { RISK_ACTION_ID = oOldBarrier.riskAction.RISK_ACTION_ID, RISK_ID = oFlood.risk.RISK_ID } }));
            Assert.Equal(new[] { "The risk action does not exist." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // A detail with no riskAction is refused with the request-missing message.
            Assert.NotEqual(ReturnCode.Success, oRisk.RemoveRiskAction(new RiskActionDetail()));
            Assert.Equal(new[] { "The risk action request is missing." }, oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>Risk causes added through the master engine (master 109) are analysed on a risk and read back by GetRiskDetails;
        /// an unknown cause is refused, and the engine refuses to remove a cause the analysis uses.</summary>
        [Fact]
        public void RiskCausesOfTheMasterEngineAreAnalysedAndReadBack()
        {
            // Only a session token is opened here. The master requests below carry it to
            // GateWay.CMaster instead of using a baton.
            string sToken = TestSession.Open(67661);
            // Builds a MasterDataRequest for master 109 with the given operation and a single
            // input row, and returns the engine's response.
            System.Func<int, Dictionary<string, object>, Wrench_DataContract.Master.MasterDataResponse> Cause = (iOperation, oRow) =>
            {
                Wrench_DataContract.Master.MasterDataRequest oRequest = new Wrench_DataContract.Master.MasterDataRequest { Token = sToken, MasterId = 109, Operation = iOperation };
                oRequest.InputMasterData.Add(new List<Dictionary<string, object>> { oRow });
                return new GateWay.CMaster().ManageMaster(oRequest);
            };
            // Operation 1 adds a cause. ObjectInfo[0].ObjectId is the id the engine gave it, and
            // TestSession.Unique builds its code from the prefix.
            int iWeather = Cause(1, new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "RISK_CAUSE_CODE", TestSession.Unique("WEATHER") } }).ObjectInfo[0].ObjectId;
            int iDesign = Cause(1, new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "RISK_CAUSE_CODE", TestSession.Unique("DESIGN") } }).ObjectInfo[0].ObjectId;

            // A second login, 67660, owns the register, the risk and the analysis, apart from the
            // master session above.
            CBaton oBaton = SignedIn(67660);
            Order(676601, "T-RISK-C");
            TestSession.Query("INSERT INTO RISK_CATEGORY_MASTER (RISK_CATEGORY_ID, RISK_CATEGORY_CODE) VALUES (67660, 'CAUSES') RETURNING RISK_CATEGORY_ID");
            CRiskManagement oRisk = new CRiskManagement(ref oBaton);
            RiskRegister oRegister = new RiskRegister { ORDER_ID = 676601, RISK_REGISTER_REF_NO = "T-RBS-C", SKIP_EDIT_SECURITY = 1 };
            Assert.True(oRisk.CreateRiskRegister(oRegister) == ReturnCode.Success, Messages(oBaton));
            // CreateRisk needs the Edit right, granted here once the register exists.
            GrantRiskEdit(oBaton);
            RiskDetail oSlip = new RiskDetail { risk = new Risk { RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID, RISK_NUMBER = "R-C1", RISK_NAME = "Programme slip", RISK_CATEGORY_ID = 67660 } };
            Assert.True(oRisk.CreateRisk(oSlip) == ReturnCode.Success, Messages(oBaton));
            oBaton.Messages.Clear();

            // Operation 1 adds both causes with their comments to the risk's cause analysis.
            Assert.True(oRisk.ManageRiskCauseAnalysis(new RiskDetail { risk = oSlip.risk, riskCauseAnalysis = new List<RiskCauseAnalysis> { new RiskCauseAnalysis { RISK_CAUSE_ID = iWeather, CAUSE_ANALYSIS_COMMENTS = "Monsoon", OPERATION_ID = 1 }, new RiskCauseAnalysis { RISK_CAUSE_ID = iDesign, CAUSE_ANALYSIS_COMMENTS = "Late drawings", OPERATION_ID = 1 } } }) == ReturnCode.Success, Messages(oBaton));
            DataRequest oSlipId = new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "RISK_ID", PROPERTY_VALUE = (long)oSlip.risk.RISK_ID } } };
            List<Dictionary<string, object>> oCauses = Rows(oRisk.GetRiskDetails(oSlipId), "RISK_CAUSE_ANALYSIS");
            // The causes read back in the order they were added: weather, then design.
            Assert.Equal(new[] { iWeather, iDesign }, oCauses.Select(r => System.Convert.ToInt32(r["RISK_CAUSE_ID"])));
            Assert.Equal(new object[] { "Monsoon", "Late drawings" }, oCauses.Select(r => r["CAUSE_ANALYSIS_COMMENTS"]));

            Assert.NotEqual(ReturnCode.Success, oRisk.ManageRiskCauseAnalysis(new RiskDetail { risk = oSlip.risk, riskCauseAnalysis = new List<RiskCauseAnalysis> { new RiskCauseAnalysis { RISK_CAUSE_ID = iWeather, OPERATION_ID = 1 }, new RiskCauseAnalysis { RISK_CAUSE_ID = 67679, OPERATION_ID = 1 } } }));
            Assert.Equal(new[] { "A risk cause given does not exist." }, oBaton.Messages.Select(m => m.Message));
            Assert.Equal(2, Rows(oRisk.GetRiskDetails(oSlipId), "RISK_CAUSE_ANALYSIS").Count);
            oBaton.Messages.Clear();
            // Set (3) changes a row, Delete (2) removes one; the cause no longer used is then removed through the engine.
            Assert.True(oRisk.ManageRiskCauseAnalysis(new RiskDetail { risk = oSlip.risk, riskCauseAnalysis = new List<RiskCauseAnalysis> { new RiskCauseAnalysis { RISK_CAUSE_ANALYSIS_ID = System.Convert.ToInt32(oCauses[0]["RISK_CAUSE_ANALYSIS_ID"]), RISK_CAUSE_ID = iWeather, CAUSE_ANALYSIS_COMMENTS = "Monsoon and floods", OPERATION_ID = 3 }, new RiskCauseAnalysis { RISK_CAUSE_ANALYSIS_ID = System.Convert.ToInt32(oCauses[1]["RISK_CAUSE_ANALYSIS_ID"]), OPERATION_ID = 2 } } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Monsoon and floods", Assert.Single(Rows(oRisk.GetRiskDetails(oSlipId), "RISK_CAUSE_ANALYSIS"))["CAUSE_ANALYSIS_COMMENTS"]);
            Assert.Empty(Cause(3, new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "RISK_CAUSE_ID", iDesign } }).ProcessDetails[0].Errors);
            Assert.Equal("0", TestSession.Scalar("SELECT count(*) || '' FROM RISK_CAUSE_MASTER WHERE RISK_CAUSE_ID = {0}", iDesign.ToString()));

            // The weather cause is still used by the analysis, so the engine reports the error in
            // ProcessDetails and keeps the row.
            Wrench_DataContract.Master.MasterDataResponse oInUse = Cause(3, new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "RISK_CAUSE_ID", iWeather } });
            Assert.Contains("The risk cause is used in the cause analysis of a risk: it cannot be removed.", oInUse.ProcessDetails[0].Errors);
            Assert.Equal("1", TestSession.Scalar("SELECT count(*) || '' FROM RISK_CAUSE_MASTER WHERE RISK_CAUSE_ID = {0}", iWeather.ToString()));
        }

        /// <summary>Risks and risk actions are closed; a register is completed by closing its open risks (refused while a risk has an open action) and reopened; each refuses a repeat.</summary>
        [Fact]
        public void RegisterIsCompletedWithItsRisksClosedAndIsReopened()
        {
            // One register with two risks: Fire is closed by hand and Theft carries an open
            // action, so completing the register has something to refuse and something to close.
            CBaton oBaton = SignedIn(62501);
            Order(625001, "T-RISK-4");
            TestSession.Query("INSERT INTO RISK_CATEGORY_MASTER (RISK_CATEGORY_ID, RISK_CATEGORY_CODE, RISK_CATEGORY_DESC) VALUES (62501, 'SITE4', 'Site risks') RETURNING RISK_CATEGORY_ID");
            CRiskManagement oRisk = new CRiskManagement(ref oBaton);
            RiskRegister oRegister = new RiskRegister { ORDER_ID = 625001, RISK_REGISTER_REF_NO = "T-RBS-4", SKIP_EDIT_SECURITY = 1 };
            Assert.True(oRisk.CreateRiskRegister(oRegister) == ReturnCode.Success, Messages(oBaton));
            GrantRiskEdit(oBaton);
            RiskDetail oFire = new RiskDetail { risk = new Risk { RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID, RISK_NUMBER = "R-41", RISK_NAME = "Fire", RISK_CATEGORY_ID = 62501 } };
            RiskDetail oTheft = new RiskDetail { risk = new Risk { RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID, RISK_NUMBER = "R-42", RISK_NAME = "Theft", RISK_CATEGORY_ID = 62501 } };
            Assert.True(oRisk.CreateRisk(oFire) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oRisk.CreateRisk(oTheft) == ReturnCode.Success, Messages(oBaton));
            RiskActionDetail oFence = new RiskActionDetail { riskAction = new RiskAction { RISK_ID = oTheft.risk.RISK_ID, RISK_ACTION_NAME = "Fence" } };
            Assert.True(oRisk.CreateRiskAction(oFence) == ReturnCode.Success, Messages(oBaton));
            oBaton.Messages.Clear();
            // Reads a risk's RISK_STATUS from its RISK_PROPERTIES row.
            System.Func<RiskDetail, object> Status = r => Assert.Single(Rows(oRisk.GetRiskDetails(new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "RISK_ID", PROPERTY_VALUE = (long)r.risk.RISK_ID } } }), "RISK_PROPERTIES"))["RISK_STATUS"];
            // Finds this register's row in the list of every register and returns its
            // RISK_REGISTER_STATUS.
            System.Func<object> RegisterStatus = () => Assert.Single(Rows(oRisk.GetRiskRegisterList(new DataRequest()), "RISK_REGISTER_LIST"), r => System.Convert.ToInt32(r["RISK_REGISTER_ID"]) == oRegister.RISK_REGISTER_ID)["RISK_REGISTER_STATUS"];

            // CloseRisk: an open risk is closed and logged; a risk with an open action and a closed risk are refused.
            Assert.True(oRisk.CloseRisk(new RiskDetail { risk = new Risk { RISK_ID = oFire.risk.RISK_ID } }) == ReturnCode.Success, Messages(oBaton));
            // Fire now reads status 2, the closed status.
            Assert.Equal(2, System.Convert.ToInt32(Status(oFire)));
            // Closing writes one log row of operation type 4 for the risk.
            Assert.Equal("1", TestSession.Scalar("SELECT count(*) || '' FROM RISK_OPERATION_LOG WHERE RISK_ID = {0} AND OPERATION_TYPE = 4", oFire.risk.RISK_ID.ToString()));
            // Fire is no longer open, so a second close is refused.
            Assert.Equal(ReturnCode.Failure, oRisk.CloseRisk(new RiskDetail { risk = new Risk { RISK_ID = oFire.risk.RISK_ID } }));
            Assert.Equal(new[] { "The risk is not open: it cannot be closed." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();

            // CompleteRiskRegister closes the open risks; an open action on one of them refuses and rolls it all back.
            Assert.NotEqual(ReturnCode.Success, oRisk.CompleteRiskRegister(new RiskRegister { RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID }));
            Assert.Equal(new[] { "The risk has actions that are not closed: it cannot be closed." }, oBaton.Messages.Select(m => m.Message));
            // The register status reads null here; after completion it reads "2" and after
            // reopening "1".
            Assert.Null(RegisterStatus());
            oBaton.Messages.Clear();
            Assert.True(oRisk.CloseRiskAction(new RiskActionDetail { riskAction = new RiskAction { RISK_ACTION_ID = oFence.riskAction.RISK_ACTION_ID, RISK_ACTION_RESPONSE = "Fence built" } }) == ReturnCode.Success, Messages(oBaton));
            Dictionary<string, object> oClosedFence = Assert.Single(Rows(oRisk.GetRiskDetails(new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "RISK_ID", PROPERTY_VALUE = (long)oTheft.risk.RISK_ID } } }), "RISK_ACTION"));
            Assert.Equal(2, System.Convert.ToInt32(oClosedFence["RISK_ACTION_STATUS"]));
            Assert.Equal("Fence built", oClosedFence["RISK_ACTION_RESPONSE"]);
            // Action id -1 matches no action.
            Assert.NotEqual(ReturnCode.Success, oRisk.CloseRiskAction(new RiskActionDetail { riskAction = new RiskAction { RISK_ACTION_ID = -1 } }));
            Assert.Equal(new[] { "The risk action does not exist." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // The Fence action is already closed (2), so a second close is refused with the status
            // message.
            Assert.NotEqual(ReturnCode.Success, oRisk.CloseRiskAction(new RiskActionDetail { riskAction = new RiskAction { RISK_ACTION_ID = oFence.riskAction.RISK_ACTION_ID } }));
            Assert.Equal(new[] { "The risk action cannot be closed in its present status." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // The original detail object is sent; it carries the action id from its creation.
            Assert.True(oRisk.ReopenRiskAction(oFence) == ReturnCode.Success, Messages(oBaton));
            // Reopening sets the status back to 1 and clears CLOSED_BY.
            Assert.Equal("1", TestSession.Scalar("SELECT count(*) || '' FROM RISK_ACTION WHERE RISK_ACTION_ID = {0} AND RISK_ACTION_STATUS = 1 AND CLOSED_BY IS NULL", oFence.riskAction.RISK_ACTION_ID.ToString()));
            Assert.NotEqual(ReturnCode.Success, oRisk.ReopenRiskAction(oFence));
            Assert.Equal(new[] { "The risk action is not closed: it cannot be reopened." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // A reopened action is open (1) again: it is closed again (2).
            Assert.True(oRisk.CloseRiskAction(new RiskActionDetail { riskAction = new RiskAction { RISK_ACTION_ID = oFence.riskAction.RISK_ACTION_ID } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(2, System.Convert.ToInt32(Assert.Single(Rows(oRisk.GetRiskDetails(new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "RISK_ID", PROPERTY_VALUE = (long)oTheft.risk.RISK_ID } } }), "RISK_ACTION"))["RISK_ACTION_STATUS"]));
            // With Fence removed Theft has no actions, so the completion below closes Theft and
            // the register.
            Assert.True(oRisk.RemoveRiskAction(oFence) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oRisk.CompleteRiskRegister(new RiskRegister { RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("2", RegisterStatus());
            // Completing the register closed Theft: it reads 2.
            Assert.Equal(2, System.Convert.ToInt32(Status(oTheft)));
            // The register is no longer open, so a second completion is refused.
            Assert.NotEqual(ReturnCode.Success, oRisk.CompleteRiskRegister(new RiskRegister { RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID }));
            Assert.Equal(new[] { "The risk register is not open: it cannot be completed." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();

            // ReopenRiskRegister: a completed register is reopened and logged; an open one is refused.
            Assert.True(oRisk.ReopenRiskRegister(new RiskRegister { RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("1", RegisterStatus());
            Assert.Equal("3", TestSession.Scalar("SELECT count(*) || '' FROM RISK_REGISTER_OPERATION_LOG WHERE RISK_REGISTER_ID = {0}", oRegister.RISK_REGISTER_ID.ToString()));
            Assert.NotEqual(ReturnCode.Success, oRisk.ReopenRiskRegister(new RiskRegister { RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID }));
            Assert.Equal(new[] { "The risk register is not completed: it cannot be reopened." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();

            // ReopenRisk: a closed risk of an open register is open (1) again; MoveRisk puts Theft first.
            Assert.True(oRisk.ReopenRisk(new RiskDetail { risk = new Risk { RISK_ID = oFire.risk.RISK_ID } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(1, System.Convert.ToInt32(Status(oFire)));
            // MoveRisk asks the Edit right of risk objects (Risk.Security.Modify, as ReopenRisk).
            RiskDetail oMove = new RiskDetail { risk = new Risk { RISK_ID = oTheft.risk.RISK_ID, SL_NO = 1 } };
            Assert.True(oRisk.MoveRisk(oMove) == ReturnCode.Success, Messages(oBaton));
            // string_agg orders by RISK_NUMBER descending, R-42 (Theft) then R-41 (Fire). "1 2"
            // means Theft is now 1 and Fire 2.
            Assert.Equal("1 2", TestSession.Scalar("SELECT string_agg(SL_NO::text, ' ' ORDER BY RISK_NUMBER DESC) FROM RISK_REGISTER_DTL WHERE RISK_REGISTER_ID = {0}", oRegister.RISK_REGISTER_ID.ToString()));
        }

        /// <summary>Moving a risk changes the register's order: a user who may only view risks is refused and the order stays.</summary>
        [Fact]
        public void RiskIsNotMovedByAUserWhoMayOnlyViewRisks()
        {
            CBaton oBaton = SignedIn(55501);
            Order(555001, "T-RISK-555");
            TestSession.Query("INSERT INTO RISK_CATEGORY_MASTER (RISK_CATEGORY_ID, RISK_CATEGORY_CODE, RISK_CATEGORY_DESC) VALUES (55501, 'SITE555', 'Site risks') RETURNING RISK_CATEGORY_ID");
            CRiskManagement oRisk = new CRiskManagement(ref oBaton);
            RiskRegister oRegister = new RiskRegister { ORDER_ID = 555001, RISK_REGISTER_REF_NO = "T-RBS-555", SKIP_EDIT_SECURITY = 1 };
            Assert.True(oRisk.CreateRiskRegister(oRegister) == ReturnCode.Success, Messages(oBaton));
            // ADMIN gets the Edit right so that both risks can be created; the viewer gets only
            // VIEW below.
            GrantRiskEdit(oBaton);
            RiskDetail oFire = new RiskDetail { risk = new Risk { RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID, RISK_NUMBER = "R-551", RISK_NAME = "Fire", RISK_CATEGORY_ID = 55501 } };
            RiskDetail oTheft = new RiskDetail { risk = new Risk { RISK_REGISTER_ID = oRegister.RISK_REGISTER_ID, RISK_NUMBER = "R-552", RISK_NAME = "Theft", RISK_CATEGORY_ID = 55501 } };
            Assert.True(oRisk.CreateRisk(oFire) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oRisk.CreateRisk(oTheft) == ReturnCode.Success, Messages(oBaton));

            // A second user, given only the VIEW right on risk objects through the admin baton.
            CBaton oViewer = PlanningTests.SignedInAs(55502, out string sViewer, true);
            TestSession.GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.Risk, sViewer, (int)CEnumerator.Masters.Security.VIEW);
            // The viewer asks to move Theft to the first place; MoveRisk refuses.
            Assert.NotEqual(ReturnCode.Success, new CRiskManagement(ref oViewer).MoveRisk(new RiskDetail { risk = new Risk { RISK_ID = oTheft.risk.RISK_ID, SL_NO = 1 } }));
            // Theft keeps SL_NO 2, the place it had after Fire, so the refused move changed
            // nothing.
            Assert.Equal("2", TestSession.Scalar("SELECT SL_NO || '' FROM RISK_REGISTER_DTL WHERE RISK_ID = {0}", oTheft.risk.RISK_ID.ToString()));
        }

        /// <summary>A register request as a client sends it cannot skip the Create right: without it the register is refused and not written.</summary>
        [Fact]
        public void RiskRegisterRequestedByAClientAsksTheCreateRight()
        {
            // The baton SignedIn returns is not kept; Order below uses a baton of its own.
            SignedIn(55503);
            Order(555003, "T-RISK-556");
            CBaton oUser = PlanningTests.SignedInAs(55504, out string sUser, true);
            // The request is built from JSON as a client would send it, with SKIP_EDIT_SECURITY 1
            // in the payload. The asserts show it does not skip the Create check, while the flag
            // set in code does in the tests above.
            RiskRegister oRegister = Newtonsoft.Json.JsonConvert.DeserializeObject<RiskRegister>("{\"ORDER_ID\": 555003, \"RISK_REGISTER_REF_NO\": \"T-RBS-556\", \"SKIP_EDIT_SECURITY\": 1}");
            Assert.Equal(ReturnCode.Failure, new CRiskManagement(ref oUser).CreateRiskRegister(oRegister));
            Assert.Contains("You have not been given the right to add on risk objects.", Messages(oUser));
            // No register row exists for order 555003, so the refused request wrote nothing.
            Assert.Equal("0", TestSession.Scalar("SELECT count(*) || '' FROM RISK_REGISTER WHERE ORDER_ID = {0}::int", "555003"));
        }

        #endregion

        #region Defects (snag groups and snags are refused before the order's rights are checked)

        /// <summary>
        /// Order 986001 is never inserted, and the group is refused with one message, the order
        /// message, with no rights message beside it.
        /// </summary>
        [Fact]
        public void SnagGroupOfAnUnknownOrderIsRefusedWithTheOrderMessageAlone()
        {
            CBaton oBaton = SignedIn(9860);
            SnagGroup oGroup = new SnagGroup { snagGroupHeader = new SnagGroupHeader { ORDER_ID = 986001, GROUP_NAME = "T-SG-1" } };

            Assert.Equal(ReturnCode.Failure, new CDefectManagement(ref oBaton).CreateSnagGroup(oGroup));
            // The refused group gets no id.
            Assert.Null(oGroup.snagGroupHeader.SNAG_GROUP_ID);
            Assert.Equal(new[] { "The order does not exist." }, oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>
        /// As above for a snag: the order message is the only one on the baton.
        /// </summary>
        [Fact]
        public void SnagOfAnUnknownOrderIsRefusedWithTheOrderMessageAlone()
        {
            CBaton oBaton = SignedIn(9861);
            Snaglist oSnag = new Snaglist { snagHeader = new SnagHeader { ORDER_ID = 986101, SNAG_REF_NO = "T-SN-1", SNAG_DESCRIPTION = "Cracked tile" } };

            Assert.Equal(ReturnCode.Failure, new CDefectManagement(ref oBaton).CreateSnag(oSnag));
            Assert.Equal(new[] { "The order does not exist." }, oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>A snag group and a snag on a project are read back by the group list/details and the snag details; a second group of the same name is refused.</summary>
        [Fact]
        public void SnagGroupAndSnagOnAProjectAreReadBack()
        {
            // ProjectTests.CreatedProject makes a full project and returns its order id, so the
            // snag calls find a real order.
            CBaton oBaton = SignedIn(25000);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(25000, oBaton), TestSession.Unique("SNG"));
            // ON CONFLICT DO NOTHING lets the origin row already exist from an earlier run.
            TestSession.Query("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME) VALUES (25000, 'Snag origin') ON CONFLICT DO NOTHING RETURNING ORIGIN_ID");
            // Grants the SNG module's CREATE right, which CreateSnagGroup and CreateSnag need
            // here.
            QualityTests.Grant(oBaton, CEnumerator.Modules.SNG, (int)CEnumerator.SnagList.Security.CREATE);
            CDefectManagement oDefects = new CDefectManagement(ref oBaton);
            SnagGroup oGroup = new SnagGroup { snagGroupHeader = new SnagGroupHeader { ORDER_ID = iOrderId, GROUP_NAME = "Level 1 finishes", ORIGIN_ID = 25000 } };
            // A snag category is DEFECT_TYPE 1, as ValidateCreateSnag reads it; UpdateSnag read it as DefectType.Snag, 4.
            TestSession.Query("INSERT INTO DEFECT_CATEGORY_MASTER (DEFECT_CATEGORY_ID, CATEGORY_CODE, DEFECT_TYPE) VALUES (25000, 'SNG-CAT', 1) ON CONFLICT DO NOTHING RETURNING DEFECT_CATEGORY_ID");
            // The snag names category 25000 of DEFECT_TYPE 1, inserted above, and the origin
            // 25000.
            Snaglist oSnag = new Snaglist { snagHeader = new SnagHeader { ORDER_ID = iOrderId, SNAG_REF_NO = "SN-1", SNAG_DESCRIPTION = "Cracked tile", ORIGIN_ID = 25000, DEFECT_CATEGORY_ID = 25000 } };

            Assert.True(oDefects.CreateSnagGroup(oGroup) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oDefects.CreateSnag(oSnag) == ReturnCode.Success, Messages(oBaton));

            // Reads by order; the project is new, so only this test's group and snags are found.
            DataRequest oByOrder = new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "ORDER_ID", PROPERTY_VALUE = (long)iOrderId } } };
            Assert.Equal("Level 1 finishes", Assert.Single(Rows(oDefects.GetSnagGroupList(oByOrder), "GROUP_HEADER"))["GROUP_NAME"]);
            DataRequest oGroupId = new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "SNAG_GROUP_ID", PROPERTY_VALUE = (long)oGroup.snagGroupHeader.SNAG_GROUP_ID } } };
            Assert.Equal("Level 1 finishes", Rows(oDefects.GetSnagGroupDetails(oGroupId), "GROUP_HEADER")[0]["GROUP_NAME"]);
            DataRequest oSnagId = new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "SNAG_ID", PROPERTY_VALUE = (long)oSnag.snagHeader.SNAG_ID }, new ObjectProperty { PROPERTY = "SNAG_PROPERTIES", PROPERTY_VALUE = 0L } } };
            Assert.Equal("Cracked tile", Rows(oDefects.GetSnagDetails(oSnagId), "SNAG_HEADER")[0]["SNAG_DESCRIPTION"]);
            DataResponse oAll = oDefects.GetSnagDetails(new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "SNAG_ID", PROPERTY_VALUE = (long)oSnag.snagHeader.SNAG_ID } } });
            // Checks that SNAG_HISTORY is present before Rows reads it, with the messages as
            // failure text.
            Assert.True(oAll != null && oAll.DataList != null && oAll.DataList.ContainsKey("SNAG_HISTORY"), Messages(oBaton));
            Assert.Equal("Cracked tile", Rows(oAll, "SNAG_HEADER")[0]["SNAG_DESCRIPTION"]);
            Assert.Empty(Rows(oAll, "IMAGES"));
            // Right after its creation the snag has one history row.
            Assert.Single(Rows(oAll, "SNAG_HISTORY"));
            oBaton.Messages.Clear();
            // Snag id -1 matches no snag, so the status change is refused.
            Assert.NotEqual(ReturnCode.Success, oDefects.ProcessSnag(new SnagProcessLog { snagProcessHeader = new SnagProcessHeader { SNAG_ID = -1, SNAG_STATUS = 2 } }));
            Assert.Equal(new[] { "The snag does not exist." }, oBaton.Messages.Select(m => m.Message));

            oBaton.Messages.Clear();
            // The update sends the category again with the new description.
            Assert.True(oDefects.UpdateSnag(new Snaglist { snagHeader = new SnagHeader { SNAG_ID = oSnag.snagHeader.SNAG_ID, SNAG_DESCRIPTION = "Cracked floor tile", DEFECT_CATEGORY_ID = 25000 } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Cracked floor tile", Rows(oDefects.GetSnagDetails(oSnagId), "SNAG_HEADER")[0]["SNAG_DESCRIPTION"]);
            oBaton.Messages.Clear();
            // An empty description is refused with a single message.
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateSnag(new Snaglist { snagHeader = new SnagHeader { SNAG_ID = oSnag.snagHeader.SNAG_ID, SNAG_DESCRIPTION = "" } }));
            Assert.Equal(new[] { "Give the description of the snag." }, oBaton.Messages.Select(m => m.Message));

            // The second snag's parent task must be a task of the order's WBS (TASK #1@CDefectManagement.ValidateCreateSnag): one that is not is refused.
            int iParentTask = PlanningTests.TaskOfTheOrder(oBaton, iOrderId, 25006, 25007, 25010, "Handrails");
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDefects.CreateSnag(new Snaglist { snagHeader = new SnagHeader { ORDER_ID = iOrderId, SNAG_REF_NO = "SN-9", SNAG_DESCRIPTION = "Loose rail", ORIGIN_ID = 25000, APPROVER = oBaton.iUserId, PARENT_TASK_ID = int.MaxValue } }));
            Assert.Equal(0L, System.Convert.ToInt64(TestSession.Scalar("SELECT COUNT(*) FROM SNAG_HDR WHERE SNAG_REF_NO = 'SN-9'")));
            oBaton.Messages.Clear();
            Snaglist oSecond = new Snaglist { snagHeader = new SnagHeader { ORDER_ID = iOrderId, SNAG_REF_NO = "SN-2", SNAG_DESCRIPTION = "Loose handrail", ORIGIN_ID = 25000, APPROVER = oBaton.iUserId, PARENT_TASK_ID = iParentTask } };
            Assert.True(oDefects.CreateSnag(oSecond) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(iParentTask, System.Convert.ToInt32(Rows(oDefects.GetSnagDetails(new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "SNAG_ID", PROPERTY_VALUE = (long)oSecond.snagHeader.SNAG_ID }, new ObjectProperty { PROPERTY = "SNAG_PROPERTIES", PROPERTY_VALUE = 0L } } }), "SNAG_HEADER")[0]["PARENT_TASK_ID"]));
            // Only the last message is checked: the snag lacks a target date and users, so it is
            // saved as a draft, with a message even though the call succeeds.
            Assert.Equal("The snag is saved as a draft: it is created once it has a target date, resolve users and closure users, with you as its approver.", oBaton.Messages.Select(m => m.Message).Last());
            // UpdateSnag, by the snag's approver, adds the resolve user its check takes as added, read back; the user again, or the removal of the snag's last one, is refused.
            System.Func<int, Snaglist> fnResolveUser = iOperation => new Snaglist { snagHeader = new SnagHeader { SNAG_ID = oSecond.snagHeader.SNAG_ID, SNAG_DESCRIPTION = "Loose handrail" },
                snagResolveUsers = new List<SnagResolveUser> { new SnagResolveUser { OPERATION_ID = iOperation, USER_ID = oBaton.iUserId } } };
            oBaton.Messages.Clear();
            Assert.True(oDefects.UpdateSnag(fnResolveUser((int)CEnumerator.DefectManagement.SnagResolveOperationId.Save)) == ReturnCode.Success, Messages(oBaton));
            DataRequest oUsers = new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "SNAG_ID", PROPERTY_VALUE = (long)oSecond.snagHeader.SNAG_ID } } };
            Assert.Equal(oBaton.iUserId, System.Convert.ToInt32(Assert.Single(Rows(oDefects.GetSnagDetails(oUsers), "RESOLVE_USERS"))["USER_ID"]));
            // Each pair gives an operation and the single message it must be refused with. Save
            // repeats the user already added; SaveNew is refused because the snag would lose its
            // last resolve user.
            foreach ((CEnumerator.DefectManagement.SnagResolveOperationId eOperation, string sRefusal) in new[] {
                (CEnumerator.DefectManagement.SnagResolveOperationId.Save, "The user is a resolve user of the snag already."),
                (CEnumerator.DefectManagement.SnagResolveOperationId.SaveNew, "The snag must keep at least one resolve user.") })
            {
                oBaton.Messages.Clear();
                Assert.NotEqual(ReturnCode.Success, oDefects.UpdateSnag(fnResolveUser((int)eOperation)));
                Assert.Equal(new[] { sRefusal }, oBaton.Messages.Select(m => m.Message));
            }
            // Neither refused update changed the resolve users: one remains.
            Assert.Single(Rows(oDefects.GetSnagDetails(oUsers), "RESOLVE_USERS"));
            // A closure user and a document are added (DefectMgt #93/#94 check them: a document's New is the SNAG_DOCUMENT_ADD UpdateSnag writes); each again is refused.
            TestSession.Query("INSERT INTO DOC_INFO (IDOC_ID) VALUES (25000) ON CONFLICT DO NOTHING RETURNING IDOC_ID");
            // Builds one update that adds a closure user and a document; it is sent twice, so the
            // second time both are duplicates.
            System.Func<Snaglist> fnAdd = () => new Snaglist { snagHeader = new SnagHeader { SNAG_ID = oSecond.snagHeader.SNAG_ID, SNAG_DESCRIPTION = "Loose handrail" },
                snagClosureUsers = new List<SnagClosureUser> { new SnagClosureUser { OPERATION_ID = (int)CEnumerator.DefectManagement.SnagClosureOperationId.Save, USER_ID = oBaton.iUserId } },
                snagDocuments = new List<SnagDocument> { new SnagDocument { OPERATION_ID = (int)CEnumerator.DefectManagement.SnagDocumentsOperationId.New, IDOC_ID = 25000 } } };
            oBaton.Messages.Clear();
            Assert.True(oDefects.UpdateSnag(fnAdd()) == ReturnCode.Success, Messages(oBaton));
            // The scalar joins the two counts with "/": one closure user and one link to document
            // 25000.
            Assert.Equal("1/1", TestSession.Scalar("SELECT (SELECT COUNT(*) FROM SNAG_CLOSURE_USERS WHERE SNAG_ID = {0}) || '/' || (SELECT COUNT(*) FROM SNAG_DOCS WHERE SNAG_ID = {0} AND IDOC_ID = 25000)", oSecond.snagHeader.SNAG_ID.ToString()));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateSnag(fnAdd()));
            // Both duplicates are reported in one refusal, closure user first, then document.
            Assert.Equal(new[] { "A closure user of the snag is given twice or is one already.", "A document of the snag is given twice or is linked already." }, oBaton.Messages.Select(m => m.Message));
            // SN-2 is listed before SN-1 on this order.
            Assert.Equal(new[] { "Loose handrail", "Cracked floor tile" }, Rows(oDefects.GetSnagList(oByOrder), "SNAG_LIST").Select(r => r["SNAG_DESCRIPTION"]));
            // The status counts of the order's two snags add up to 2.
            Assert.Equal(2L, Rows(oDefects.GetSnagListStatusCount(oByOrder), "SNAG_STATUS").Sum(r => System.Convert.ToInt64(r["STATUS_COUNT"])));
            // The rows are grouped by ORIGIN_NAME; the group of "Snag origin" holds both snags.
            Assert.Equal(2L, System.Convert.ToInt64(Assert.Single(Rows(oDefects.GetOriginWiseSnagStatusCount(oByOrder), "SNAG_STATUS").GroupBy(r => r["ORIGIN_NAME"]), g => "Snag origin".Equals(g.Key)).Sum(r => System.Convert.ToInt64(r["STATUS_COUNT"]))));
            // The dashboard counts the open snags the user acts on: SN-2 (its approver), not SN-1 (no approver, no users).
            Assert.Equal(1L, System.Convert.ToInt64(Rows(oDefects.GetDefectDashboardDetails(new DataRequest()), "DEFECT_DASHBOARD_ACTION_COUNT")[0]["ACTION_COUNT"]));
            // SN-2 is removed, SN-1 stays: the header count and the order's list below show it.
            Assert.True(oDefects.RemoveSnag(new Snaglist { snagHeader = new SnagHeader { SNAG_ID = oSecond.snagHeader.SNAG_ID } }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(0L, System.Convert.ToInt64(TestSession.Scalar("SELECT COUNT(*) FROM SNAG_HDR WHERE SNAG_ID = {0}", oSecond.snagHeader.SNAG_ID.ToString())));
            Assert.Single(Rows(oDefects.GetSnagDetails(oSnagId), "SNAG_HEADER"));
            Assert.Equal("SN-1", Assert.Single(Rows(oDefects.GetSnagList(oByOrder), "SNAG_LIST"))["SNAG_REF_NO"]);
            // Every object type is read for the id, so other objects with the same id (NCRs of other tests) come too.
            DataRequest oSnagLog = new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "OBJECT_ID", PROPERTY_VALUE = (long)oSnag.snagHeader.SNAG_ID } } };
            Assert.Equal(new[] { "Snag 'SN-1' has been updated.", "Snag 'SN-1' has been created." }, Rows(oDefects.GetLogOperation(oSnagLog), "LOG_OPERATION").Select(r => r["LOG_DESCRIPTION"].ToString()).Where(s => s.StartsWith("Snag ")));
            // The same request is reused for SN-2, with OBJECT_TYPE added to keep only snag rows.
            oSnagLog.objectProperties[0].PROPERTY_VALUE = (long)oSecond.snagHeader.SNAG_ID;
            // Its creation, updates and removal are logged under the snag's object type.
            oSnagLog.objectProperties.Add(new ObjectProperty { PROPERTY = "OBJECT_TYPE", PROPERTY_VALUE = (long)CEnumerator.Objects.SNAG });
            Assert.Equal(new[] { "Snag 'SN-2' has been removed.", "Snag 'SN-2' has been updated.", "Snag 'SN-2' has been updated.", "Snag 'SN-2' has been created." }, Rows(oDefects.GetLogOperation(oSnagLog), "LOG_OPERATION").Select(r => r["LOG_DESCRIPTION"].ToString()).Where(s => s.StartsWith("Snag ")));
            oBaton.Messages.Clear();
            // A null request returns null and leaves the no-object message.
            Assert.Null(oDefects.GetLogOperation(null));
            Assert.Equal(new[] { "Specify a value: the request names no object." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // SNAG_ID carries a JSON array of both ids, the removed SN-2 and the draft SN-1.
            DataRequest oNotify = new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "SNAG_ID", PROPERTY_VALUE = Newtonsoft.Json.Linq.JToken.FromObject(new List<long> { oSecond.snagHeader.SNAG_ID.Value, oSnag.snagHeader.SNAG_ID.Value }) } } };
            // SN-1 stands as Draft (2): only Closed (5) or Cancelled (6) snags are notified.
            oDefects.NotifySnag(oNotify);
            Assert.Equal(new[] { "Only closed or cancelled snags can be notified." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            // No ORDER_ID is given, so no status counts are made; the table is absent or DataList
            // is null.
            DataResponse oNoOrder = oDefects.GetOriginWiseSnagStatusCount(new DataRequest { objectProperties = new List<ObjectProperty>() });
            Assert.True(oNoOrder.DataList == null || !oNoOrder.DataList.ContainsKey("SNAG_STATUS"));
            Assert.Equal(new[] { "The request for the snag status counts is missing or incomplete (the order, or the origin of the user)." }, oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDefects.RemoveSnag(new Snaglist { snagHeader = new SnagHeader { SNAG_ID = oSecond.snagHeader.SNAG_ID } }));
            Assert.Equal(new[] { "The snag does not exist." }, oBaton.Messages.Select(m => m.Message));

            oBaton.Messages.Clear();
            // SN-1 is already used on this order; only the first message is checked.
            Assert.NotEqual(ReturnCode.Success, oDefects.CreateSnag(new Snaglist { snagHeader = new SnagHeader { ORDER_ID = iOrderId, SNAG_REF_NO = "SN-1", SNAG_DESCRIPTION = "Chipped tile" } }));
            Assert.Equal("A snag with this reference number already exists on the order.", oBaton.Messages[0].Message);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDefects.CreateSnag(new Snaglist { PROCESS_ID = 1, snagHeader = new SnagHeader { ORDER_ID = iOrderId, SNAG_REF_NO = "SN-3", SNAG_DESCRIPTION = "Stained wall", ORIGIN_ID = 25000 },
                customProperty = new List<CustomPropertyDetails> { new CustomPropertyDetails { CHAR_FIELD = "NO_SUCH_FIELD", CHAR_VALUE = "x" } } }));
            Assert.True(0L == System.Convert.ToInt64(TestSession.Scalar("SELECT COUNT(*) FROM SNAG_HDR WHERE SNAG_REF_NO = 'SN-3' AND ORDER_ID = {0}", iOrderId.ToString())), Messages(oBaton));
            oBaton.Messages.Clear();
            // Level 1 finishes already exists on this order, so a second group of that name is
            // refused.
            Assert.Equal(ReturnCode.Failure, oDefects.CreateSnagGroup(new SnagGroup { snagGroupHeader = new SnagGroupHeader { ORDER_ID = iOrderId, GROUP_NAME = "Level 1 finishes", ORIGIN_ID = 25000 } }));
            Assert.Equal(new[] { "A snag group of this name already exists on the order." }, oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>
        /// An image uploaded with a new snag is read back once, as the defect's own image (1, as UpdateSnag adds them), not
        /// as a step's (2); the snag's file, attached to another snag by UpdateSnag, is linked there and stays (it is not deleted).
        /// </summary>
        [Fact]
        public void AnImageAndAFileGivenWithASnagAreKept()
        {
            // A project of its own, so the images and files read back belong to this test alone.
            CBaton oBaton = SignedIn(25150);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(25150, oBaton), TestSession.Unique("SNI"));
            TestSession.Query("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME) VALUES (25150, 'Snag image origin') ON CONFLICT DO NOTHING RETURNING ORIGIN_ID");
            QualityTests.Grant(oBaton, CEnumerator.Modules.SNG, (int)CEnumerator.SnagList.Security.CREATE);
            CDefectManagement oDefects = new CDefectManagement(ref oBaton);
            // The image and the file are given as temporary files that DocumentTests.TempFile
            // makes through CDocument.
            Snaglist oSnag = new Snaglist { snagHeader = new SnagHeader { ORDER_ID = iOrderId, SNAG_REF_NO = "SN-I1", SNAG_DESCRIPTION = "Cracked tile", ORIGIN_ID = 25150 },
                snagImages = new List<SnagImage> { new SnagImage { ORIGINAL_FILE_NAME = "tile.jpg", TEMP_FILE_URL = DocumentTests.TempFile(new CDocument(ref oBaton), "tile") } },
                snagFiles = new List<SnagFile> { new SnagFile { ORIGINAL_FILE_NAME = "tile.pdf", TEMP_FILE_URL = DocumentTests.TempFile(new CDocument(ref oBaton), "tile sheet") } } };
            Assert.True(oDefects.CreateSnag(oSnag) == ReturnCode.Success, Messages(oBaton));
            DataResponse oAll = oDefects.GetSnagDetails(new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "SNAG_ID", PROPERTY_VALUE = (long)oSnag.snagHeader.SNAG_ID } } });
            // One image is read back, and its IMAGE_TYPE is 1.
            Assert.Equal(1, System.Convert.ToInt32(Assert.Single(Rows(oAll, "IMAGES"))["IMAGE_TYPE"]));
            // The first snag's one file; its FILE_ID is kept as text to name it in the update and
            // the queries below.
            string sFile = Assert.Single(Rows(oAll, "FILES"))["FILE_ID"].ToString();
            Snaglist oSecond = new Snaglist { snagHeader = new SnagHeader { ORDER_ID = iOrderId, SNAG_REF_NO = "SN-I2", SNAG_DESCRIPTION = "Cracked skirting", ORIGIN_ID = 25150 } };
            Assert.True(oDefects.CreateSnag(oSecond) == ReturnCode.Success, Messages(oBaton));
            oBaton.Messages.Clear();
            // SNAG_FILE_ADD attaches the existing file, by FILE_ID, to the second snag.
            Assert.True(oDefects.UpdateSnag(new Snaglist { snagHeader = new SnagHeader { SNAG_ID = oSecond.snagHeader.SNAG_ID, SNAG_DESCRIPTION = "Cracked skirting" },
                snagFiles = new List<SnagFile> { new SnagFile { OPERATION_ID = (int)CEnumerator.DefectManagement.Operations.SNAG_FILE_ADD, FILE_ID = int.Parse(sFile) } } }) == ReturnCode.Success, Messages(oBaton));
            DataResponse oSecondFiles = oDefects.GetSnagDetails(new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "SNAG_ID", PROPERTY_VALUE = (long)oSecond.snagHeader.SNAG_ID } } });
            Assert.Equal(sFile, Assert.Single(Rows(oSecondFiles, "FILES"))["FILE_ID"].ToString());
            // IS_DELETED is still 0: attaching the file to another snag kept it.
            Assert.Equal(0L, System.Convert.ToInt64(TestSession.Scalar("SELECT IS_DELETED FROM FILE_INDEX WHERE FILE_ID = {0}::int", sFile)));
        }

        /// <summary>
        /// UpdateSnagGroup asks SnagList.Security.xModify, the Edit right on snag objects: refused without it; with it the
        /// group is renamed, read back by GetSnagGroupDetails.
        /// </summary>
        [Fact]
        public void SnagGroupIsRenamedWithTheEditRight()
        {
            CBaton oBaton = SignedIn(67626);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(67626, oBaton), TestSession.Unique("SNG"));
            TestSession.Query("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME) VALUES (67626, 'Snag group origin') ON CONFLICT DO NOTHING RETURNING ORIGIN_ID");
            QualityTests.Grant(oBaton, CEnumerator.Modules.SNG, (int)CEnumerator.SnagList.Security.CREATE);
            // Clears ADMIN's CAN_EDIT on the SnagList object id at level 9, so the rename below is
            // refused while creation still works.
            TestSession.Query("UPDATE SECURITY_RIGHTS SET CAN_EDIT = 0 WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0}::int AND LOGIN_NAME = 'ADMIN' RETURNING RELATED_ID", ((int)CEnumerator.Objects.SnagList).ToString());
            CDefectManagement oDefects = new CDefectManagement(ref oBaton);
            SnagGroup oGroup = new SnagGroup { snagGroupHeader = new SnagGroupHeader { ORDER_ID = iOrderId, GROUP_NAME = "Level 2 finishes", ORIGIN_ID = 67626 } };
            Assert.True(oDefects.CreateSnagGroup(oGroup) == ReturnCode.Success, Messages(oBaton));
            SnagGroup oRename = new SnagGroup { snagGroupHeader = new SnagGroupHeader { SNAG_GROUP_ID = oGroup.snagGroupHeader.SNAG_GROUP_ID, GROUP_NAME = "Level 2 fit-out", ORIGIN_ID = 67626 } };
            // Without the Edit right the rename is refused, and the text is matched through the
            // joined messages.
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateSnagGroup(oRename));
            Assert.Contains("the right to edit", Messages(oBaton));

            GrantEdit(oBaton, CEnumerator.Objects.SnagList);
            oRename.snagGroupResolveUsers = new List<SnagGroupResolveUser> { new SnagGroupResolveUser { OPERATION_ID = (int)CEnumerator.DefectManagement.SnagGroupOperations.ResolveUsersAdd, USER_ID = oBaton.iUserId } };
            oRename.snagGroupClosureUsers = new List<SnagGroupClosureUser> { new SnagGroupClosureUser { OPERATION_ID = (int)CEnumerator.DefectManagement.SnagGroupOperations.ClosureUsersAdd, USER_ID = oBaton.iUserId } };
            Assert.True(oDefects.UpdateSnagGroup(oRename) == ReturnCode.Success, Messages(oBaton));
            DataRequest oGroupId = new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "SNAG_GROUP_ID", PROPERTY_VALUE = (long)oGroup.snagGroupHeader.SNAG_GROUP_ID } } };
            DataResponse oDetails = oDefects.GetSnagGroupDetails(oGroupId);
            Assert.Equal("Level 2 fit-out", Rows(oDetails, "GROUP_HEADER")[0]["GROUP_NAME"]);
            // User ids are compared as text, so the type the column comes back in does not matter.
            Assert.Equal(new[] { oBaton.iUserId.ToString() }, Rows(oDetails, "RESOLVE_USERS").Select(r => r["USER_ID"].ToString()));
            Assert.Equal(new[] { oBaton.iUserId.ToString() }, Rows(oDetails, "CLOSURE_USERS").Select(r => r["USER_ID"].ToString()));
            Assert.Empty(Rows(oDetails, "NOTIFICATION_USERS"));
            oBaton.Messages.Clear();
            // Group id -1 matches no group.
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateSnagGroup(new SnagGroup { snagGroupHeader = new SnagGroupHeader { SNAG_GROUP_ID = -1, GROUP_NAME = "Level 9", ORIGIN_ID = 67626 } }));
            Assert.Equal(new[] { "The snag group does not exist." }, oBaton.Messages.Select(m => m.Message));

            // RemoveSnagGroup asks full snag list access, the Delete right on snag objects: refused without it; with it the group
            // and its users are removed (DEFECTMANAGEMENT #5-#8@CDefectManagement.GetSnagGroupDetails) and the renamed group stays.
            SnagGroup oGone = new SnagGroup { snagGroupHeader = new SnagGroupHeader { ORDER_ID = iOrderId, GROUP_NAME = "Level 3 finishes", ORIGIN_ID = 67626 },
                snagGroupResolveUsers = new List<SnagGroupResolveUser> { new SnagGroupResolveUser { USER_ID = oBaton.iUserId } } };
            Assert.True(oDefects.CreateSnagGroup(oGone) == ReturnCode.Success, Messages(oBaton));
            // An added closure user who closes another group's snags is refused (SnagList #2) and not written.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDefects.UpdateSnagGroup(new SnagGroup { snagGroupHeader = new SnagGroupHeader { SNAG_GROUP_ID = oGone.snagGroupHeader.SNAG_GROUP_ID, GROUP_NAME = "Level 3 finishes" },
                snagGroupClosureUsers = new List<SnagGroupClosureUser> { new SnagGroupClosureUser { OPERATION_ID = (int)CEnumerator.DefectManagement.SnagGroupOperations.ClosureUsersAdd, USER_ID = oBaton.iUserId } } }));
            Assert.Equal(new[] { "A closure user is already active in another snag group." }, oBaton.Messages.Select(m => m.Message));
            // Clears ADMIN's CAN_DELETE on the SnagList object id at level 9, so the removal below
            // is refused.
            TestSession.Query("UPDATE SECURITY_RIGHTS SET CAN_DELETE = 0 WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0}::int AND LOGIN_NAME = 'ADMIN' RETURNING RELATED_ID", ((int)CEnumerator.Objects.SnagList).ToString());
            SnagGroup oRemove = new SnagGroup { snagGroupHeader = new SnagGroupHeader { SNAG_GROUP_ID = oGone.snagGroupHeader.SNAG_GROUP_ID } };
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDefects.RemoveSnagGroup(oRemove));
            Assert.Contains("the right to delete", Messages(oBaton));
            // Both the Edit and the Delete rights are passed to the grant before the removal is
            // tried again.
            TestSession.GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.SnagList, "ADMIN", (int)CEnumerator.Masters.Security.Edit, (int)CEnumerator.Masters.Security.Delete);
            oBaton.Messages.Clear();
            Assert.True(oDefects.RemoveSnagGroup(oRemove) == ReturnCode.Success, Messages(oBaton));
            // The scalar joins the two counts: no header row and no resolve-user row of the
            // removed group remain.
            Assert.Equal("0 0", TestSession.Scalar("SELECT (SELECT count(*) FROM SNAG_GROUP_HDR WHERE SNAG_GROUP_ID = {0}) || ' ' || (SELECT count(*) FROM SNAG_GROUP_RESOLVE_USERS WHERE SNAG_GROUP_ID = {0})", oGone.snagGroupHeader.SNAG_GROUP_ID.ToString()));
            // The first group still reads its new name.
            Assert.Equal("Level 2 fit-out", Rows(oDefects.GetSnagGroupDetails(oGroupId), "GROUP_HEADER")[0]["GROUP_NAME"]);
        }

        /// <summary>An update that sends no group name, only a resolve user to add, keeps the name and adds the user.</summary>
        [Fact]
        public void SnagGroupUpdateWithoutItsNameKeepsTheNameAndAddsTheUser()
        {
            CBaton oBaton = SignedIn(77701);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(77701, oBaton), TestSession.Unique("SNU"));
            TestSession.Query("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME) VALUES (77701, 'Snag group update origin') ON CONFLICT DO NOTHING RETURNING ORIGIN_ID");
            QualityTests.Grant(oBaton, CEnumerator.Modules.SNG, (int)CEnumerator.SnagList.Security.CREATE);
            // ADMIN gets the Edit right before any update, so the update is not refused for
            // rights.
            GrantEdit(oBaton, CEnumerator.Objects.SnagList);
            // A user inserted with USER_ID 77705 and a login name from TestSession.Unique becomes
            // the resolve user added below.
            int iResolver = System.Convert.ToInt32(TestSession.Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, USER_ID) VALUES ({0}, {0}, 77705) RETURNING USER_ID", TestSession.Unique("SNAGFIX")));
            CDefectManagement oDefects = new CDefectManagement(ref oBaton);
            SnagGroup oGroup = new SnagGroup { snagGroupHeader = new SnagGroupHeader { ORDER_ID = iOrderId, GROUP_NAME = "Level 4 finishes", ORIGIN_ID = 77701 } };
            Assert.True(oDefects.CreateSnagGroup(oGroup) == ReturnCode.Success, Messages(oBaton));
            oBaton.Messages.Clear();
            // The header names only the group id; no GROUP_NAME or ORIGIN_ID is sent.
            Assert.True(oDefects.UpdateSnagGroup(new SnagGroup { snagGroupHeader = new SnagGroupHeader { SNAG_GROUP_ID = oGroup.snagGroupHeader.SNAG_GROUP_ID },
                snagGroupResolveUsers = new List<SnagGroupResolveUser> { new SnagGroupResolveUser { OPERATION_ID = (int)CEnumerator.DefectManagement.SnagGroupOperations.ResolveUsersAdd, USER_ID = iResolver } } }) == ReturnCode.Success, Messages(oBaton));
            DataResponse oDetails = oDefects.GetSnagGroupDetails(new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "SNAG_GROUP_ID", PROPERTY_VALUE = (long)oGroup.snagGroupHeader.SNAG_GROUP_ID } } });
            // The name given at creation is kept, and the one resolve user is the inserted one.
            Assert.Equal("Level 4 finishes", Rows(oDetails, "GROUP_HEADER")[0]["GROUP_NAME"]);
            Assert.Equal(new[] { iResolver.ToString() }, Rows(oDetails, "RESOLVE_USERS").Select(r => r["USER_ID"].ToString()));
        }

        /// <summary>
        /// A snag made by CreateSnag goes through the status changes ProcessSnag offers, each by the user the step
        /// asks for (approver, resolve user, closure user), read back through GetSnagDetails (header and history); a step by
        /// a user who may not take it is refused and the status stays.
        /// </summary>
        [Fact]
        public void SnagStatusIsChangedByHandAndAStepByAnotherUserIsRefused()
        {
            CBaton oBaton = SignedIn(66550);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(66550, oBaton), TestSession.Unique("SNS"));
            TestSession.Query("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME) VALUES (66550, 'Snag status origin') ON CONFLICT DO NOTHING RETURNING ORIGIN_ID");
            // A second user, inserted with no login; the second snag names them as approver,
            // resolve user and closure user.
            int iOther = System.Convert.ToInt32(TestSession.Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ({0}, {0}) RETURNING USER_ID", TestSession.Unique("SNAGQA")));
            QualityTests.Grant(oBaton, CEnumerator.Modules.SNG, (int)CEnumerator.SnagList.Security.CREATE);
            CDefectManagement oDefects = new CDefectManagement(ref oBaton);
            // This snag has a target date, an approver and resolve and closure users, all the
            // signed-in user, so it is created as New rather than as a draft.
            Snaglist oSnag = new Snaglist { snagHeader = new SnagHeader { ORDER_ID = iOrderId, SNAG_REF_NO = "SN-S1", SNAG_DESCRIPTION = "Chipped skirting", ORIGIN_ID = 66550, APPROVER = oBaton.iUserId, TARGET_DATE = System.DateTime.Today.AddDays(7) },
                snagResolveUsers = new List<SnagResolveUser> { new SnagResolveUser { USER_ID = oBaton.iUserId } }, snagClosureUsers = new List<SnagClosureUser> { new SnagClosureUser { USER_ID = oBaton.iUserId } } };
            Assert.True(oDefects.CreateSnag(oSnag) == ReturnCode.Success, Messages(oBaton));
            DataRequest oHeader = new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "SNAG_ID", PROPERTY_VALUE = (long)oSnag.snagHeader.SNAG_ID }, new ObjectProperty { PROPERTY = "SNAG_PROPERTIES", PROPERTY_VALUE = 0L } } };
            // SNAG_PROPERTIES 9 reads the history, newest row first.
            DataRequest oHistory = new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "SNAG_ID", PROPERTY_VALUE = (long)oSnag.snagHeader.SNAG_ID }, new ObjectProperty { PROPERTY = "SNAG_PROPERTIES", PROPERTY_VALUE = 9L } } };
            Assert.Equal((int)CEnumerator.SnagStatus.New, System.Convert.ToInt32(Rows(oDefects.GetSnagDetails(oHeader), "SNAG_HEADER")[0]["SNAG_STATUS"]));
            // Opened, cancelled and reopened (approver), in QA and resolved (resolve user), closed, reopened and closed again (closure user):
            // it ends closed, so the dashboard of the user (SnagGroupAndSnagOnAProjectAreReadBack) does not count it.
            foreach (CEnumerator.SnagStatus eStatus in new[] { CEnumerator.SnagStatus.Open, CEnumerator.SnagStatus.Due, CEnumerator.SnagStatus.Open, CEnumerator.SnagStatus.InQA,
                CEnumerator.SnagStatus.Resolved, CEnumerator.SnagStatus.Closed, CEnumerator.SnagStatus.Open, CEnumerator.SnagStatus.Closed })
            {
                // The status before the step, kept for the failure text and to check
                // SNAG_PREVIOUS_STATUS below.
                int iBefore = System.Convert.ToInt32(Rows(oDefects.GetSnagDetails(oHeader), "SNAG_HEADER")[0]["SNAG_STATUS"]);
                oBaton.Messages.Clear();
                // The failure text names the step, such as the status before and the status asked
                // for, with the messages.
                Assert.True(oDefects.ProcessSnag(new SnagProcessLog { snagProcessHeader = new SnagProcessHeader { SNAG_ID = oSnag.snagHeader.SNAG_ID, SNAG_STATUS = (int)eStatus, COMMENTS = "To " + eStatus } }) == ReturnCode.Success, iBefore + " to " + eStatus + ": " + Messages(oBaton));
                Assert.Empty(oBaton.Messages);
                Assert.Equal((int)eStatus, System.Convert.ToInt32(Rows(oDefects.GetSnagDetails(oHeader), "SNAG_HEADER")[0]["SNAG_STATUS"]));
                // Row 0 is the newest history row, the one the step just wrote.
                Dictionary<string, object> oLast = Rows(oDefects.GetSnagDetails(oHistory), "SNAG_HISTORY")[0];
                // Compares the new status, the previous status and the comment of that row in one
                // assert.
                Assert.Equal(new object[] { (int)eStatus, iBefore, "To " + eStatus }, new object[] { System.Convert.ToInt32(oLast["SNAG_STATUS"]), System.Convert.ToInt32(oLast["SNAG_PREVIOUS_STATUS"]), oLast["COMMENTS"] });
            }
            // The loop wrote eight history rows, so the creation accounts for the other two of the
            // ten.
            Assert.Equal(10, Rows(oDefects.GetSnagDetails(oHistory), "SNAG_HISTORY").Count);
            // Its creation and every status change (the creation's own included) are logged under the snag's object type.
            DataRequest oLog = new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "OBJECT_ID", PROPERTY_VALUE = (long)oSnag.snagHeader.SNAG_ID }, new ObjectProperty { PROPERTY = "OBJECT_TYPE", PROPERTY_VALUE = (long)CEnumerator.Objects.SNAG } } };
            // Ten log rows start with "Snag 'SN-S1'": the creation's rows and the eight status
            // changes.
            Assert.Equal(10, Rows(oDefects.GetLogOperation(oLog), "LOG_OPERATION").Count(r => r["LOG_DESCRIPTION"].ToString().StartsWith("Snag 'SN-S1'")));

            // A snag another user approves, resolves and closes: this user may not cancel it, and it stays open.
            oBaton.Messages.Clear();
            // All the roles of this snag belong to the other user, so the signed-in user holds
            // none of them.
            Snaglist oOthers = new Snaglist { snagHeader = new SnagHeader { ORDER_ID = iOrderId, SNAG_REF_NO = "SN-S2", SNAG_DESCRIPTION = "Scratched door", ORIGIN_ID = 66550, APPROVER = iOther, TARGET_DATE = System.DateTime.Today.AddDays(7) },
                snagResolveUsers = new List<SnagResolveUser> { new SnagResolveUser { USER_ID = iOther } }, snagClosureUsers = new List<SnagClosureUser> { new SnagClosureUser { USER_ID = iOther } } };
            Assert.True(oDefects.CreateSnag(oOthers) == ReturnCode.Success, Messages(oBaton));
            oBaton.Messages.Clear();
            // The header request is reused for the second snag by changing its SNAG_ID value.
            oHeader.objectProperties[0].PROPERTY_VALUE = (long)oOthers.snagHeader.SNAG_ID;
            // Right after its creation this snag reads Open.
            Assert.Equal((int)CEnumerator.SnagStatus.Open, System.Convert.ToInt32(Rows(oDefects.GetSnagDetails(oHeader), "SNAG_HEADER")[0]["SNAG_STATUS"]));
            // Due is the cancel step, and only the approver may take it, so the signed-in user is
            // refused.
            Assert.NotEqual(ReturnCode.Success, oDefects.ProcessSnag(new SnagProcessLog { snagProcessHeader = new SnagProcessHeader { SNAG_ID = oOthers.snagHeader.SNAG_ID, SNAG_STATUS = (int)CEnumerator.SnagStatus.Due } }));
            Assert.Equal(new[] { "Only the approver of the snag can cancel it." }, oBaton.Messages.Select(m => m.Message));
            // The refused step left the status at Open.
            Assert.Equal((int)CEnumerator.SnagStatus.Open, System.Convert.ToInt32(Rows(oDefects.GetSnagDetails(oHeader), "SNAG_HEADER")[0]["SNAG_STATUS"]));
        }

        #endregion

        #region Cost

        [Fact]
        public void BudgetLineItemOfAClosedOrderIsRefused()
        {
            // A plain order, then its ORDER_STATUS is set to 1, the status the test treats as
            // closed.
            CBaton oBaton = SignedIn(9870);
            Order(987001, "T-COST-1");
            // Setup writes through a baton of its own, so its messages stay off oBaton, where the
            // exact message list is checked.
            CBaton oSetup = new CBaton();
            new CDBManager(ref oSetup).ExecuteSQL(new List<SQL> { new SQL { Query = "UPDATE ORDER_MASTER SET ORDER_STATUS = 1 WHERE ORDER_ID = {0}", Parameter = new List<string> { "987001" } } });
            // The item is complete apart from its order, so the refusal comes from the order's
            // status.
            BudgetLineItem oItem = new BudgetLineItem { ORDER_ID = 987001, COST_CODE_ID = 1, BUDGET_LINEITEM_NO = "T-BLI-1", BUDGET_QUANTITY = 2, BUDGET_RATE = 10 };

            Assert.Equal(ReturnCode.Failure, new CCost(ref oBaton).CreateBudgetLineItem(oItem));
            // The refused item gets no BUDGET_LINEITEM_ID.
            Assert.Null(oItem.BUDGET_LINEITEM_ID);
            // The closed-order message is the only one on the baton.
            Assert.Equal(new[] { "The order is closed: no budget line item can be added to it." }, oBaton.Messages.Select(m => m.Message));
        }

        #endregion
    }
}
