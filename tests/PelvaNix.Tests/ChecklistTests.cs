using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Checklist;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using TaskOperations = Wrench_Shared.CEnumerator.Task.Operations;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Checklists made through the gateway once ADMIN holds the Create right on checklists (Objects.Masters, master level),
    /// read back through GetCheckListDetails and renamed through UpdateCheckList (Edit right); a second checklist of the same name is refused.
    /// </summary>
    public class ChecklistTests
    {
        /// <summary>ADMIN is given a right on checklists at the master level, where the check asks it of every login.</summary>
        private static void Grant(string sToken, params CEnumerator.Masters.Security[] aeRights)
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            TestSession.GrantOnMasterItem(oBaton, 356, "ADMIN", aeRights.Select(e => (int)e).ToArray());
        }

        private static ChecklistRequest Checklist(string sToken, int? iId, string sName)
        {
            return new ChecklistRequest
            {
                Token = sToken,
                checklist = new List<Checklist> { new Checklist
                {
                    PROCESS_ID = 1,
                    checklistHeader = new ChecklistHeader { CHECKLIST_ID = iId, OPERATION_ID = 0, RECURRING_TYPE = 0, CHECKLIST_HEADER = sName + " header", CHECKLIST_FOOTER = "footer" },
                    checklistItemDetails = new List<ChecklistItemDetail> { new ChecklistItemDetail { CHECKLIST_ITEM_ID = iId, ITEM_DESCRIPTION = sName, OPERATION_ID = 0 } }
                } }
            };
        }

        private static ChecklistTransactionRequest Assignment(string sToken, int iChecklist, int iObject, int? iAssignment, CEnumerator.Operations eOperation)
        {
            return new ChecklistTransactionRequest { Token = sToken, checklistTransaction = new List<ChecklistTransaction> { new ChecklistTransaction
            {
                PROCESS_ID = 1,
                checklistTransactionHeader = new ChecklistTransactionHeader { CHECKLIST_ASSIGN_ID = iAssignment, CHECKLIST_ID = iChecklist, OBJECT_ID = iObject, OBJECT_TYPE = 0, OPERATION_ID = (int)eOperation }
            } } };
        }

        [Fact]
        public void ChecklistsCreatedAreReadBackRenamedAndANameTwiceIsRefused()
        {
            string sToken = TestSession.Open(23000);
            Grant(sToken, CEnumerator.Masters.Security.CREATE, CEnumerator.Masters.Security.Edit);
            GateWay.CChecklist oGateway = new GateWay.CChecklist();
            string sFirst = TestSession.Unique("CL"), sSecond = TestSession.Unique("CL");
            ProcessResponse oFirst = oGateway.CreateCheckList(Checklist(sToken, null, sFirst));
            TestSession.AssertSucceeded(oFirst);
            TestSession.AssertSucceeded(oGateway.CreateCheckList(Checklist(sToken, null, sSecond)));
            long lId = oFirst.ObjectInfo[0].ObjectId;

            DataResponse oRead = oGateway.GetCheckListDetails(TestSession.Request(sToken, ("CHECKLIST_ID", lId), ("CHECKLIST_PROPERTIES", 0L), ("CHECKLIST_PROPERTIES", 1L)));
            Assert.Contains(oRead.DataList["CHECKLIST_ITEM_DETAILS"], r => sFirst.Equals(TestSession.Field(r, "ITEM_DESCRIPTION")));

            List<List<BaseDataType>> oList = oGateway.GetCheckLists(new DataRequest { Token = sToken }).DataList["CHECKLIST"];
            Assert.Contains(oList, r => sSecond.Equals(TestSession.Field(r, "ITEM_DESCRIPTION")));

            ProcessResponse oAgain = oGateway.CreateCheckList(Checklist(sToken, null, sFirst));
            Assert.NotEqual((int)ReturnCode.Success, oAgain.ProcessDetails[0].ProcessStatus);
            Assert.Contains("A checklist item with this description already exists.", oAgain.ProcessDetails.SelectMany(d => d.Errors));

            ChecklistRequest oRename = Checklist(sToken, (int)lId, sFirst);
            oRename.checklist[0].checklistItemDetails = null;
            oRename.checklist[0].checklistHeader.CHECKLIST_HEADER = sFirst + " renamed";
            TestSession.AssertSucceeded(oGateway.UpdateCheckList(oRename));
            Assert.Equal(sFirst + " renamed", TestSession.Scalar("SELECT CHECKLIST_HEADER FROM CHECKLIST_MASTER WHERE CHECKLIST_ID = {0}", lId.ToString()));

            ChecklistRequest oOrphan = Checklist(sToken, (int)lId, sFirst + " orphan");
            oOrphan.checklist[0].checklistItemDetails[0].CHECKLIST_ITEM_ID = null;
            oOrphan.checklist[0].checklistItemDetails[0].ITEM_TYPE = (int)CEnumerator.Checklist.ItemType.Parent;
            oOrphan.checklist[0].checklistItemDetails[0].PARENT_ITEM_ID = 999999999;
            ProcessResponse oRefused = oGateway.UpdateCheckList(oOrphan);
            Assert.NotEqual((int)ReturnCode.Success, oRefused.ProcessDetails[0].ProcessStatus);
            Assert.Contains("The checklist item was not found.", oRefused.ProcessDetails.SelectMany(d => d.Errors));
            Assert.Equal(0L, System.Convert.ToInt64(TestSession.Scalar("SELECT COUNT(*) FROM CHECKLIST_ITEM_DETAILS WHERE ITEM_DESCRIPTION = {0}", sFirst + " orphan")));

            int iRoot = System.Convert.ToInt32(TestSession.Scalar("SELECT CHECKLIST_ITEM_ID FROM CHECKLIST_ITEM_DETAILS WHERE CHECKLIST_ID = {0}", lId.ToString()));
            oOrphan.checklist[0].checklistItemDetails[0].PARENT_ITEM_ID = iRoot;
            TestSession.AssertSucceeded(oGateway.UpdateCheckList(oOrphan));
            oRead = oGateway.GetCheckListDetails(TestSession.Request(sToken, ("CHECKLIST_ID", lId), ("CHECKLIST_PROPERTIES", 0L), ("CHECKLIST_PROPERTIES", 1L)));
            Assert.Contains(oRead.DataList["CHECKLIST_ITEM_DETAILS"], r => (sFirst + " orphan").Equals(TestSession.Field(r, "ITEM_DESCRIPTION")));

            // An item is edited (OPERATION_ID 1) and read back; the description of another item of the checklist is refused.
            ChecklistRequest oEdit = Checklist(sToken, (int)lId, sFirst + " edited");
            oEdit.checklist[0].checklistItemDetails[0].CHECKLIST_ITEM_ID = System.Convert.ToInt32(TestSession.Scalar("SELECT CHECKLIST_ITEM_ID FROM CHECKLIST_ITEM_DETAILS WHERE ITEM_DESCRIPTION = {0}", sFirst + " orphan"));
            oEdit.checklist[0].checklistItemDetails[0].ITEM_TYPE = (int)CEnumerator.Checklist.ItemType.Parent;
            oEdit.checklist[0].checklistItemDetails[0].PARENT_ITEM_ID = iRoot;
            oEdit.checklist[0].checklistItemDetails[0].OPERATION_ID = 1;
            TestSession.AssertSucceeded(oGateway.UpdateCheckList(oEdit));
            oRead = oGateway.GetCheckListDetails(TestSession.Request(sToken, ("CHECKLIST_ID", lId), ("CHECKLIST_PROPERTIES", 0L), ("CHECKLIST_PROPERTIES", 1L)));
            Assert.Contains(oRead.DataList["CHECKLIST_ITEM_DETAILS"], r => (sFirst + " edited").Equals(TestSession.Field(r, "ITEM_DESCRIPTION")));
            // Narrowed to that item (CHECKLIST_ITEM_ID, CHECKLIST #11@CChecklist.GetCheckListDetails), the details hold it alone.
            oRead = oGateway.GetCheckListDetails(TestSession.Request(sToken, ("CHECKLIST_ID", lId), ("CHECKLIST_ITEM_ID", (long)oEdit.checklist[0].checklistItemDetails[0].CHECKLIST_ITEM_ID), ("CHECKLIST_PROPERTIES", 1L)));
            Assert.Equal(new[] { sFirst + " edited" }, oRead.DataList["CHECKLIST_ITEM_DETAILS"].Select(r => (string)TestSession.Field(r, "ITEM_DESCRIPTION")));
            oEdit.checklist[0].checklistItemDetails[0].ITEM_DESCRIPTION = sFirst;
            Assert.Contains("Another item of the checklist has this description already.", oGateway.UpdateCheckList(oEdit).ProcessDetails.SelectMany(d => d.Errors));
            oEdit.checklist[0].checklistItemDetails[0] = new ChecklistItemDetail { CHECKLIST_ITEM_ID = iRoot, OPERATION_ID = 2 };
            Assert.Contains("The root item of a checklist cannot be removed.", oGateway.UpdateCheckList(oEdit).ProcessDetails.SelectMany(d => d.Errors));
            // A checklist without its header fails its check with the exception's text (ChecklistManager 1); no checklist is a missing request (CHECKLIST 2).
            oEdit.checklist[0].checklistHeader = null;
            Assert.StartsWith("The checklist could not be checked: ", oGateway.UpdateCheckList(oEdit).ProcessDetails.SelectMany(d => d.Errors).Single());
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            Assert.NotEqual(ReturnCode.Success, new CChecklist(ref oBaton).UpdateChecklist(null));
            Assert.Equal(new[] { "The checklist request is missing or not valid." }, oBaton.Messages.Select(m => m.Message));
            Assert.Equal(1L, System.Convert.ToInt64(TestSession.Scalar("SELECT COUNT(*) FROM CHECKLIST_ITEM_DETAILS WHERE CHECKLIST_ITEM_ID = {0}::int", iRoot.ToString())));

            // A check point item names a check point of CHECK_POINT_MASTER; one that is not there is refused.
            TestSession.Query("INSERT INTO CHECK_POINT_MASTER (CHECK_POINT_ID, CHECK_POINT_DESCRIPTION) VALUES (67345, 'Cover checked') RETURNING CHECK_POINT_ID");
            foreach (int iPoint in new[] { 67346, 67345 })
            {
                ChecklistRequest oPoint = Checklist(sToken, (int)lId, sFirst + " point " + iPoint);
                oPoint.checklist[0].checklistItemDetails[0].CHECKLIST_ITEM_ID = null;
                oPoint.checklist[0].checklistItemDetails[0].ITEM_TYPE = (int)CEnumerator.Checklist.ItemType.Child;
                oPoint.checklist[0].checklistItemDetails[0].CHECK_POINT_ID = iPoint;
                oPoint.checklist[0].checklistItemDetails[0].PARENT_ITEM_ID = iRoot;
                ProcessResponse oPointResponse = oGateway.UpdateCheckList(oPoint);
                Assert.True((oPointResponse.ProcessDetails[0].ProcessStatus == (int)ReturnCode.Success) == (iPoint == 67345), string.Join(" | ", oPointResponse.ProcessDetails.SelectMany(d => d.Errors)));
                if (iPoint == 67346)
                {
                    Assert.Contains("The check point was not found.", oPointResponse.ProcessDetails.SelectMany(d => d.Errors));
                }
            }
            Assert.Equal("67345", TestSession.Scalar("SELECT CHECK_POINT_ID FROM CHECKLIST_ITEM_DETAILS WHERE CHECKLIST_ID = {0} AND CHECK_POINT_ID IS NOT NULL", lId.ToString()).ToString());

            // An item is removed (OPERATION_ID 2: its rule filters, user groups and the item, CHECKLIST #8-#12@CChecklist.UpdateChecklist) and is gone from the details.
            oEdit = Checklist(sToken, (int)lId, sFirst + " edited");
            oEdit.checklist[0].checklistItemDetails[0] = new ChecklistItemDetail { CHECKLIST_ITEM_ID = System.Convert.ToInt32(TestSession.Scalar("SELECT CHECKLIST_ITEM_ID FROM CHECKLIST_ITEM_DETAILS WHERE ITEM_DESCRIPTION = {0}", sFirst + " edited")), OPERATION_ID = 2 };
            TestSession.AssertSucceeded(oGateway.UpdateCheckList(oEdit));
            oRead = oGateway.GetCheckListDetails(TestSession.Request(sToken, ("CHECKLIST_ID", lId), ("CHECKLIST_PROPERTIES", 0L), ("CHECKLIST_PROPERTIES", 1L)));
            Assert.DoesNotContain(oRead.DataList["CHECKLIST_ITEM_DETAILS"], r => (sFirst + " edited").Equals(TestSession.Field(r, "ITEM_DESCRIPTION")));
            Assert.Contains(oRead.DataList["CHECKLIST_ITEM_DETAILS"], r => sFirst.Equals(TestSession.Field(r, "ITEM_DESCRIPTION")));

            // The second checklist is removed (ALL_OPERATIONS: every right of the type; BizLogic_Checklist #101-#117) and is gone from the list
            // and the details (an assigned one is refused: ChecklistAssignedToADocumentIsReadBack).
            long lSecond = oGateway.GetCheckLists(new DataRequest { Token = sToken }).DataList["CHECKLIST"].Where(r => sSecond.Equals(TestSession.Field(r, "ITEM_DESCRIPTION"))).Select(r => System.Convert.ToInt64(TestSession.Field(r, "CHECKLIST_ID"))).Single();
            Grant(sToken, CEnumerator.Masters.Security.VIEW, CEnumerator.Masters.Security.DELETE);
            TestSession.AssertSucceeded(oGateway.RemoveCheckList(Checklist(sToken, (int)lSecond, sSecond)));
            Assert.DoesNotContain(oGateway.GetCheckLists(new DataRequest { Token = sToken }).DataList["CHECKLIST"], r => sSecond.Equals(TestSession.Field(r, "ITEM_DESCRIPTION")));
            oRead = oGateway.GetCheckListDetails(TestSession.Request(sToken, ("CHECKLIST_ID", lSecond), ("CHECKLIST_PROPERTIES", 0L), ("CHECKLIST_PROPERTIES", 1L)));
            Assert.False(oRead.DataList.ContainsKey("CHECKLIST_ITEM_DETAILS") && oRead.DataList["CHECKLIST_ITEM_DETAILS"].Count > 0);
        }

        /// <summary>
        /// BulkImportChecklist goes on past a checklist with no leading Header item (refused) and imports the next one,
        /// whose items, their parents named by SL_NO, are read back through GetCheckListDetails.
        /// </summary>
        [Fact]
        public void BulkImportGoesOnPastAChecklistWithoutAHeader()
        {
            string sToken = TestSession.Open(53905);
            Grant(sToken, CEnumerator.Masters.Security.CREATE, CEnumerator.Masters.Security.Edit);
            string sName = TestSession.Unique("BULK");
            System.Func<int, int, Checklist> fImported = (iProcess, iFirstType) => new Checklist
            {
                PROCESS_ID = iProcess,
                checklistHeader = new ChecklistHeader { OPERATION_ID = 0, RECURRING_TYPE = 0, CHECKLIST_HEADER = sName + " " + iProcess, CHECKLIST_FOOTER = "footer" },
                checklistItemDetails = new List<ChecklistItemDetail> {
                    new ChecklistItemDetail { SL_NO = 1, ITEM_TYPE = iFirstType, ITEM_DESCRIPTION = sName + " " + iProcess, OPERATION_ID = 0 },
                    new ChecklistItemDetail { SL_NO = 2, ITEM_TYPE = (int)CEnumerator.ChecklistItemType.Item, ITEM_DESCRIPTION = sName + " item " + iProcess, PARENT_ITEM_ID = 1, OPERATION_ID = 0 } }
            };
            ProcessResponse oImported = new GateWay.CChecklist().BulkImportChecklist(new ChecklistRequest { Token = sToken,
                checklist = new List<Checklist> { fImported(1, (int)CEnumerator.ChecklistItemType.Item), fImported(2, (int)CEnumerator.ChecklistItemType.Header) } });
            Assert.Equal(new[] { (int)ReturnCode.Failure, (int)ReturnCode.Success }, oImported.ProcessDetails.Select(d => d.ProcessStatus));
            DataResponse oRead = new GateWay.CChecklist().GetCheckListDetails(TestSession.Request(sToken, ("CHECKLIST_ID", (long)oImported.ObjectInfo[1].ObjectId), ("CHECKLIST_PROPERTIES", 0L), ("CHECKLIST_PROPERTIES", 1L)));
            Assert.Equal(new[] { sName + " 2", sName + " item 2" }, oRead.DataList["CHECKLIST_ITEM_DETAILS"].Select(r => (string)TestSession.Field(r, "ITEM_DESCRIPTION")));
        }
    

        private static ChecklistRuleRequest Rule(string sToken, int iChecklist, int iItem, string sName)
        {
            return new ChecklistRuleRequest { Token = sToken, checklistRule = new List<ChecklistRule> { new ChecklistRule
            {
                PROCESS_ID = 1,
                checklistRuleHeader = new ChecklistRuleHeader { CHECKLIST_ID = iChecklist, OBJECT_TYPE = 0, RULE_NAME = sName, RULE_TYPE = (int)CEnumerator.Checklist.RuleType.LineItem, RELATED_RULE_ID = 0 },
                checklistRuleFilter = new List<ChecklistRuleFilter> { new ChecklistRuleFilter { CHECKLIST_ITEM_ID = iItem, OPERATION_ID = (int)CEnumerator.Checklist.Operations.Create } }
            } } };
        }

        /// <summary>
        /// Line-item rules made on a checklist with a filter to its item are read back through GetCheckListRules, and one is renamed
        /// (UpdateCheckListRule, refused without the Edit right); a rule name twice,
        /// a filter of an unknown rule and a group link to an unknown item are refused; a filter and a rule are removed; a user group linked
        /// to the item shows in the linked-groups section of GetCheckListDetails.
        /// </summary>
        [Fact]
        public void ChecklistRulesFiltersAndGroupLinksAreReadBack()
        {
            string sToken = TestSession.Open(53000);
            Grant(sToken, CEnumerator.Masters.Security.CREATE, CEnumerator.Masters.Security.VIEW, CEnumerator.Masters.Security.Edit, CEnumerator.Masters.Security.DELETE);
            GateWay.CChecklist oGateway = new GateWay.CChecklist();
            ProcessResponse oCreated = oGateway.CreateCheckList(Checklist(sToken, null, TestSession.Unique("CL")));
            TestSession.AssertSucceeded(oCreated);
            int iChecklist = oCreated.ObjectInfo[0].ObjectId;
            DataResponse oDetails = oGateway.GetCheckListDetails(TestSession.Request(sToken, ("CHECKLIST_ID", (long)iChecklist)));
            int iItem = System.Convert.ToInt32(TestSession.Field(oDetails.DataList["CHECKLIST_ITEM_DETAILS"][0], "CHECKLIST_ITEM_ID"));

            ProcessResponse oFirst = oGateway.CreateCheckListRule(Rule(sToken, iChecklist, iItem, "R1"));
            TestSession.AssertSucceeded(oFirst);
            // R2 carries a condition on a custom characteristic of documents: GenerateRuleText makes its rule text.
            int iChar = System.Convert.ToInt32(TestSession.Scalar("INSERT INTO CUSTOM_CHAR_MSTR (CHAR_ID, CHAR_NAME, FIELD_NAME, DATA_TYPE) SELECT greatest(coalesce(max(CHAR_ID), 0) + 1, 65850), 'Discipline', 'CL_DISCIPLINE', 1 FROM CUSTOM_CHAR_MSTR RETURNING CHAR_ID"));
            TestSession.Scalar("INSERT INTO CUSTOM_CLASS_CHAR_MSTR (CLASS_ID, CHAR_ID) VALUES ({0}::int, {0}::int)", iChar.ToString());
            TestSession.Scalar("INSERT INTO CUSTOM_OBJ_TYPE_CLASS_LINK (OBJ_TYPE_ID, OBJ_TYPE, CLASS_ID) VALUES ({0}::int, 0, {0}::int)", iChar.ToString());
            System.Func<int, string, ChecklistRuleRequest> fConditioned = (iProperty, sName) =>
            {
                ChecklistRuleRequest oRule = Rule(sToken, iChecklist, iItem, sName);
                oRule.checklistRule[0].checklistRuleDetails = new List<ChecklistRuleDetails> { new ChecklistRuleDetails
                    { OPERATION_ID = (int)CEnumerator.Operation.Insert, SL_NO = 1, PROPERTY_ID = iProperty, PROPERTY_TYPE = (int)CEnumerator.PersonalFolder.PropertyType.Custom, OPERATOR = (int)CEnumerator.Utilities.Operator.Equal, PROPERTY_VALUE = "Civil" } };
                return oRule;
            };
            ProcessResponse oSecond = oGateway.CreateCheckListRule(fConditioned(iChar, "R2"));
            TestSession.AssertSucceeded(oSecond);
            Assert.Contains("The properties of the rule conditions were not found.", oGateway.CreateCheckListRule(fConditioned(999999999, "R3")).ProcessDetails.SelectMany(d => d.Errors));
            // The characteristic and its list value are offered as criteria of document rules (GetCheckListCriteria, #1/#2@CChecklist.ValidateCheckList).
            TestSession.Scalar("INSERT INTO CUSTOM_LOV_MSTR (LOV_ID, CHAR_ID, LOV_VALUE) SELECT coalesce(max(LOV_ID), 0) + 1, {0}::int, 'Civil' FROM CUSTOM_LOV_MSTR", iChar.ToString());
            DataResponse oCriteria = oGateway.GetCheckListCriteria(new DataRequest { Token = sToken });
            Assert.Contains(oCriteria.DataList["CHECKLIST_CRITERIA"], r => "Discipline".Equals(TestSession.Field(r, "DISPLAY_FIELD_NAME")) && iChar.ToString().Equals(System.Convert.ToString(TestSession.Field(r, "PROPERTY_ID"))));
            Assert.Contains(oCriteria.DataList["CHECKLIST_CRITERIA_LOV"], r => "Civil".Equals(TestSession.Field(r, "LOV_VALUE")) && iChar.ToString().Equals(System.Convert.ToString(TestSession.Field(r, "PROPERTY_ID"))));
            // A criteria filter whose condition has no data type is refused with the failure's text (SERVICE 1@CChecklist.ValidateCheckList, which had none).
            Assert.Equal(new[] { "The checklist criteria could not be read: The data type of a filter condition is not valid." }, oGateway.GetCheckListCriteria(new DataRequest { Token = sToken, filterCriteria = new List<FilterCriteria> { new FilterCriteria { PROPERTY = "OBJECT_TYPE", PROPERTY_VALUE = "0", OPERATOR = (int)CEnumerator.Utilities.Operator.EqualTo } } }).ProcessDetails.SelectMany(d => d.Errors));
            TestSession.Scalar("DELETE FROM CUSTOM_OBJ_TYPE_CLASS_LINK WHERE CLASS_ID = {0}::int", iChar.ToString());
            int iFirst = oFirst.ObjectInfo[0].ObjectId, iSecond = oSecond.ObjectInfo[0].ObjectId;
            Assert.Contains("A rule of this name and type already exists on the checklist.", oGateway.CreateCheckListRule(Rule(sToken, iChecklist, iItem, "R1")).ProcessDetails.SelectMany(d => d.Errors));
            Assert.Contains("The checklist request is missing or not valid.", oGateway.GetCheckListRules(TestSession.Request(sToken)).ProcessDetails.SelectMany(d => d.Errors));
            DataResponse oRules = oGateway.GetCheckListRules(TestSession.Request(sToken, ("CHECKLIST_ID", (long)iChecklist)));
            Assert.Equal(new[] { "R1", "R2" }, oRules.DataList["CHECKLIST_RULE_HEADER"].Select(r => (string)TestSession.Field(r, "RULE_NAME")));
            Assert.Equal(2, oRules.DataList["CHECKLIST_RULE_FILTER"].Count);
            Assert.Matches(@"^CUSTOM_OBJECT_CHAR_DETAILS\.CL_DISCIPLINE\s+= N'Civil'$", System.Convert.ToString(TestSession.Field(oRules.DataList["CHECKLIST_RULE_HEADER"][1], "RULE_TEXT")).Trim());
            Assert.Contains(oRules.DataList["CHECKLIST_RULE_DETAILS"], r => "Civil".Equals(TestSession.Field(r, "PROPERTY_VALUE")));

            ChecklistRuleRequest oRename = Rule(sToken, iChecklist, iItem, "R9");
            oRename.checklistRule[0].checklistRuleHeader.RULE_ID = iFirst;
            // UpdateCheckListRule asks CheckModify, the Edit right: refused without it, with it the rule is renamed.
            TestSession.Query("UPDATE SECURITY_RIGHTS SET CAN_EDIT = 0 WHERE SECURITY_LEVEL = 9 AND RELATED_ID = 356 AND LOGIN_NAME = 'ADMIN' RETURNING RELATED_ID");
            Assert.Contains(oGateway.UpdateCheckListRule(oRename).ProcessDetails.SelectMany(d => d.Errors), e => e.Contains("the right to edit"));
            Assert.Equal("R1", TestSession.Scalar("SELECT RULE_NAME FROM CHECKLIST_RULE_HEADER WHERE RULE_ID = {0}::int", iFirst.ToString()));
            Grant(sToken, CEnumerator.Masters.Security.Edit);
            TestSession.AssertSucceeded(oGateway.UpdateCheckListRule(oRename));
            Assert.Equal("R9", TestSession.Scalar("SELECT RULE_NAME FROM CHECKLIST_RULE_HEADER WHERE RULE_ID = {0}::int", iFirst.ToString()));
            // Removing a condition the rule does not have is refused (30@CChecklist.UpdateCheckListRule) and leaves the rule's serial numbers as they were.
            ChecklistRuleRequest oUnknown = Rule(sToken, iChecklist, iItem, "R2");
            oUnknown.checklistRule[0].checklistRuleHeader.RULE_ID = iSecond;
            oUnknown.checklistRule[0].checklistRuleDetails = new List<ChecklistRuleDetails> { new ChecklistRuleDetails { OPERATION_ID = (int)CEnumerator.RecordOperations.Delete, RULE_DETAIL_ID = 999999999, RULE_ID = iSecond } };
            Assert.Contains("The rule condition to be removed was not found.", oGateway.UpdateCheckListRule(oUnknown).ProcessDetails.SelectMany(d => d.Errors));
            Assert.Equal("1", System.Convert.ToString(TestSession.Scalar("SELECT SL_NO FROM CHECKLIST_RULE_DETAILS WHERE RULE_ID = {0}::int", iSecond.ToString())));

            System.Func<int, int, ChecklistRuleFilterRequest> fFilter = (iRule, iOperation) => new ChecklistRuleFilterRequest { Token = sToken,
                checklistRuleFilter = new List<ChecklistRuleFilter> { new ChecklistRuleFilter { PROCESS_ID = 1, RULE_ID = iRule, CHECKLIST_ITEM_ID = iItem, OPERATION_ID = iOperation } } };
            TestSession.AssertSucceeded(oGateway.ManageChecklistRuleFilter(fFilter(iFirst, (int)CEnumerator.Checklist.Operations.Delete)));
            Assert.Contains("The rule of the filter was not found.", oGateway.ManageChecklistRuleFilter(fFilter(999999999, (int)CEnumerator.Checklist.Operations.Create)).ProcessDetails.SelectMany(d => d.Errors));
            ChecklistRuleRequest oRemove = Rule(sToken, iChecklist, iItem, "R2");
            oRemove.checklistRule[0].checklistRuleHeader.RULE_ID = iSecond;
            TestSession.AssertSucceeded(oGateway.RemoveCheckListRule(oRemove));
            oRules = oGateway.GetCheckListRules(TestSession.Request(sToken, ("CHECKLIST_ID", (long)iChecklist)));
            Assert.Equal(new[] { "R9" }, oRules.DataList["CHECKLIST_RULE_HEADER"].Select(r => (string)TestSession.Field(r, "RULE_NAME")));
            Assert.Empty(oRules.DataList["CHECKLIST_RULE_FILTER"]);

            int iGroup = System.Convert.ToInt32(TestSession.Scalar("INSERT INTO USER_GROUP_MSTR (GROUP_NAME) VALUES ({0}) RETURNING GROUP_CODE", TestSession.Unique("Group")));
            System.Func<int, int, int, ChecklistUserGroupRequest> fLink = (iOn, iCode, iOperation) => new ChecklistUserGroupRequest { Token = sToken, checklistUserGroups = new List<ChecklistUserGroup> { new ChecklistUserGroup
                { PROCESS_ID = 1, checklistUserGroups = new List<ChecklistUserGroupHeader> { new ChecklistUserGroupHeader { CHECKLIST_ITEM_ID = iOn, GROUP_CODE = iCode, OPERATION_ID = iOperation } } } } };
            TestSession.AssertSucceeded(oGateway.ManageCheckListUserGroupLink(fLink(iItem, iGroup, (int)CEnumerator.Operations.Insert)));
            oDetails = oGateway.GetCheckListDetails(TestSession.Request(sToken, ("CHECKLIST_ID", (long)iChecklist)));
            Assert.Contains(oDetails.DataList["CHECKLIST_LINKED_GROUPS"], r => iGroup.ToString().Equals(System.Convert.ToString(TestSession.Field(r, "GROUP_CODE"))));
            Assert.Contains("The checklist item was not found.", oGateway.ManageCheckListUserGroupLink(fLink(999999999, iGroup, (int)CEnumerator.Operations.Delete)).ProcessDetails.SelectMany(d => d.Errors));
            Assert.Contains("The user group was not found.", oGateway.ManageCheckListUserGroupLink(fLink(iItem, 999999999, (int)CEnumerator.Operations.Delete)).ProcessDetails.SelectMany(d => d.Errors));

            // The rule names no validating event, so it would be applied to every document the later tests register.
            ChecklistRuleRequest oRemoveFirst = Rule(sToken, iChecklist, iItem, "R1");
            oRemoveFirst.checklistRule[0].checklistRuleHeader.RULE_ID = iFirst;
            TestSession.AssertSucceeded(oGateway.RemoveCheckListRule(oRemoveFirst));
        }

        /// <summary>A line-item rule made with no related rule (RELATED_RULE_ID left empty, as only a sorting rule needs one) is created and read back.</summary>
        [Fact]
        public void ARuleWithoutARelatedRuleIsCreated()
        {
            string sToken = TestSession.Open(53904);
            Grant(sToken, CEnumerator.Masters.Security.CREATE, CEnumerator.Masters.Security.VIEW, CEnumerator.Masters.Security.Edit, CEnumerator.Masters.Security.DELETE);
            GateWay.CChecklist oGateway = new GateWay.CChecklist();
            ProcessResponse oCreated = oGateway.CreateCheckList(Checklist(sToken, null, TestSession.Unique("CL")));
            TestSession.AssertSucceeded(oCreated);
            int iChecklist = oCreated.ObjectInfo[0].ObjectId;
            int iItem = System.Convert.ToInt32(TestSession.Scalar("SELECT CHECKLIST_ITEM_ID FROM CHECKLIST_ITEM_DETAILS WHERE CHECKLIST_ID = {0}::int", iChecklist.ToString()));
            ChecklistRuleRequest oRule = Rule(sToken, iChecklist, iItem, "NO RELATED");
            oRule.checklistRule[0].checklistRuleHeader.RELATED_RULE_ID = null;
            ProcessResponse oRuleCreated = oGateway.CreateCheckListRule(oRule);
            TestSession.AssertSucceeded(oRuleCreated);
            Assert.Equal(new[] { "NO RELATED" }, oGateway.GetCheckListRules(TestSession.Request(sToken, ("CHECKLIST_ID", (long)iChecklist))).DataList["CHECKLIST_RULE_HEADER"].Select(r => (string)TestSession.Field(r, "RULE_NAME")));
            // The rule names no validating event, so it is removed before the later tests register documents.
            oRule.checklistRule[0].checklistRuleHeader.RULE_ID = oRuleCreated.ObjectInfo[0].ObjectId;
            TestSession.AssertSucceeded(oGateway.RemoveCheckListRule(oRule));
        }

        /// <summary>
        /// A checklist is assigned by hand to a registered document (the SetChecklist right on its genealogy node),
        /// read back through GetAssignedChecklists, triggered by the start of a workflow on the document, filled, closed and auto-closed;
        /// removing an assignment that does not exist is refused.
        /// </summary>
        [Fact]
        public void ChecklistAssignedToADocumentIsReadBack()
        {
            string sToken = TestSession.Open(38000);
            Grant(sToken, CEnumerator.Masters.Security.CREATE, CEnumerator.Masters.Security.VIEW, CEnumerator.Masters.Security.Edit);
            GateWay.CChecklist oGateway = new GateWay.CChecklist();
            ProcessResponse oCreated = oGateway.CreateCheckList(Checklist(sToken, null, TestSession.Unique("CL")));
            TestSession.AssertSucceeded(oCreated);
            int iChecklist = oCreated.ObjectInfo[0].ObjectId;
            ProcessResponse oOther = oGateway.CreateCheckList(Checklist(sToken, null, TestSession.Unique("CL")));
            TestSession.AssertSucceeded(oOther);
            int iOther = oOther.ObjectInfo[0].ObjectId;

            System.Func<int, int> fItem = iId => System.Convert.ToInt32(TestSession.Scalar("SELECT CHECKLIST_ITEM_ID FROM CHECKLIST_ITEM_DETAILS WHERE CHECKLIST_ID = {0}::int", iId.ToString()));
            int iItem = fItem(iChecklist);

            // Both checklists are assigned to a new document with a rule validating on create that the document meets; starting a
            // workflow on it (RUN_ASSIGN, CWorkflow.ProcessAssign) triggers each on the routing it opens, pending with its user ADMIN (CChecklist.TriggerChecklist).
            (CDocument _, CWorkflow _, CBaton oBaton, int iDoc, string _) = WorkflowTests.Started(38001, null, (oReady, iDocId) =>
            {
                TestSession.GrantOnNode(oReady, 2, "ADMIN", (int)CEnumerator.Document.Security.SetChecklist, (int)CEnumerator.Document.Security.iDocWorkflow);
                foreach (int iId in new[] { iChecklist, iOther })
                {
                    ChecklistRuleRequest oOnStart = Rule(sToken, iId, fItem(iId), "ON START");
                    oOnStart.checklistRule[0].checklistRuleHeader.VALIDATE_EVENT = (int)CEnumerator.MessageEvent.Create;
                    oOnStart.checklistRule[0].checklistRuleHeader.RULE_TEXT = "DOC_INFO.IDOC_ID = " + iDocId;
                    TestSession.AssertSucceeded(oGateway.CreateCheckListRule(oOnStart));
                    TestSession.AssertSucceeded(oGateway.ManageManualChecklistAssignment(Assignment(sToken, iId, iDocId, null, CEnumerator.Operations.Save)));
                }
            });

            DataResponse oRead = oGateway.GetAssignedChecklists(TestSession.Request(sToken, ("OBJECT_ID", (long)iDoc), ("OBJECT_TYPE", 0L)));
            Assert.Contains(oRead.DataList["ASSIGN_HEADER"], r => iChecklist.ToString().Equals(System.Convert.ToString(TestSession.Field(r, "CHECKLIST_ID"))));
            Assert.Contains(oRead.DataList["ASSIGN_HEADER"], r => iOther.ToString().Equals(System.Convert.ToString(TestSession.Field(r, "CHECKLIST_ID"))));
            // Without an object type the read is refused (CHECKLISTASSIGN 15; the gateway then reads the null response, as its code has it).
            Assert.Contains("The assigned checklists need an object id and an object type.", oGateway.GetAssignedChecklists(TestSession.Request(sToken, ("OBJECT_ID", (long)iDoc))).ProcessDetails.SelectMany(d => d.Errors));

            ProcessResponse oUnknown = oGateway.ManageManualChecklistAssignment(Assignment(sToken, iChecklist, iDoc, 999999999, CEnumerator.Operations.Delete));
            Assert.Contains("The checklist assignment was not found.", oUnknown.ProcessDetails.SelectMany(d => d.Errors));
            Assert.Contains("The checklist was not found.", oGateway.ManageManualChecklistAssignment(Assignment(sToken, 999999999, iDoc, null, CEnumerator.Operations.Save)).ProcessDetails.SelectMany(d => d.Errors));
            // A check point assigned by hand to an unknown checklist assignment is refused (CHECKLIST_ASSIGNMENT #28).
            ProcessResponse oNoCheckpoint = oGateway.ManageManualCheckpointAssignment(new ChecklistTransactionRequest { Token = sToken, checklistTransaction = new List<ChecklistTransaction> { new ChecklistTransaction
                { PROCESS_ID = 1, checklistTransactionDetails = new List<ChecklistTransactionDetail> { new ChecklistTransactionDetail { CHECKLIST_ASSIGN_ID = 999999999, CHECKLIST_ITEM_ID = 1, MANUAL_ITEM_DESCRIPTION = "extra" } } } } });
            Assert.Contains("The checklist assignment was not found or is not active.", oNoCheckpoint.ProcessDetails.SelectMany(d => d.Errors));

            // A trigger on a document (type 0, TxnObjectTypes.IDOC) that does not exist is refused.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, new CChecklist(ref oBaton).TriggerChecklist(new ChecklistTransactionHeader { OBJECT_ID = 999999999, OBJECT_TYPE = 0 }));
            Assert.Equal(new[] { "The document was not found." }, oBaton.Messages.Select(m => m.Message));
            // So is one on a task (type 1, TxnObjectTypes.TASK) that does not exist (WBS 515@CChecklist.TriggerChecklist, the twin of the document's).
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, new CChecklist(ref oBaton).TriggerChecklist(new ChecklistTransactionHeader { OBJECT_ID = 999999999, OBJECT_TYPE = 1 }));
            Assert.Equal(new[] { "The task was not found." }, oBaton.Messages.Select(m => m.Message));
            // The automatic assignment refuses a request with no object.
            Assert.Contains("The request holds no object to assign checklists to.", oGateway.ManageAutoChecklistAssignment(new ChecklistTransactionRequest { Token = sToken,
                checklistTransaction = new List<ChecklistTransaction> { new ChecklistTransaction { PROCESS_ID = 1 } } }).ProcessDetails.SelectMany(d => d.Errors));
            // An object with no rules of its own falls back to the library's rules that no node restricts (#9@CChecklist.ManageAutoChecklistAssignment): none is met.
            TestSession.AssertSucceeded(oGateway.ManageAutoChecklistAssignment(new ChecklistTransactionRequest { Token = sToken, checklistTransaction = new List<ChecklistTransaction> {
                new ChecklistTransaction { PROCESS_ID = 1, checklistTransactionHeader = new ChecklistTransactionHeader { OBJECT_ID = 999999999, OBJECT_TYPE = 0 } } } }));
            Assert.Equal(2, oGateway.GetAssignedChecklists(TestSession.Request(sToken, ("OBJECT_ID", (long)iDoc), ("OBJECT_TYPE", 0L))).DataList["ASSIGN_HEADER"].Count);
            System.Func<DataResponse> fTriggered = () => oGateway.GetTriggeredCheckLists(TestSession.Request(sToken, ("OBJECT_ID", (long)iDoc), ("OBJECT_TYPE", 0L)));
            Assert.Equal(new[] { iChecklist.ToString(), iOther.ToString() }, fTriggered().DataList["TRIGGER_HEADER"].Select(r => System.Convert.ToString(TestSession.Field(r, "CHECKLIST_ID"))));
            int iTrigger = System.Convert.ToInt32(TestSession.Field(fTriggered().DataList["TRIGGER_HEADER"][0], "CHECKLIST_TRIGGER_ID"));

            System.Func<ChecklistTransactionRequest> fFill = () => new ChecklistTransactionRequest { Token = sToken, checklistTransaction = new List<ChecklistTransaction> { new ChecklistTransaction
            {
                PROCESS_ID = 1,
                checklistTransactionHeader = new ChecklistTransactionHeader { CHECKLIST_TRIGGER_ID = iTrigger, CHECKLIST_REMARKS = "checked" },
                checklistTransactionDetails = new List<ChecklistTransactionDetail> { new ChecklistTransactionDetail { CHECKLIST_TRIGGER_ID = iTrigger, CHECKLIST_ITEM_ID = iItem, CHECK_RESULT = 1, ITEM_REMARKS = "passed" } }
            } } };
            TestSession.AssertSucceeded(oGateway.UpdateTriggeredChecklist(fFill()));
            System.Func<DataResponse> fHistory = () => oGateway.GetCheckListHistory(TestSession.Request(sToken, ("OBJECT_ID", (long)iDoc), ("OBJECT_TYPE", 0L)));
            System.Func<string, string, string[]> fHistoryOf = (sTable, sField) => fHistory().DataList[sTable].Select(r => System.Convert.ToString(TestSession.Field(r, sField))).ToArray();
            Assert.Equal(new[] { "checked", "" }, fHistoryOf("CHECKLIST_HEADER", "CHECKLIST_REMARKS"));
            Assert.Equal(new[] { "passed", "" }, fHistoryOf("CHECKLIST_DETAILS", "ITEM_REMARKS"));
            DataResponse oTriggered = fTriggered();
            Assert.Equal("1", System.Convert.ToString(TestSession.Field(oTriggered.DataList["TRIGGER_HEADER"][0], "IS_PENDING_WITH_USER")));
            Assert.Equal("1", System.Convert.ToString(TestSession.Field(oTriggered.DataList["TRIGGER_DETAILS"][0], "CHECK_RESULT")));
            // Evidence: a file attached to the check point (AttachmentOperation.New) is stored and shows in the trigger's IMAGES; handed back as replaced it goes.
            string sEvidence = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(sEvidence, "evidence");
            ChecklistTransactionRequest oAttach = fFill();
            oAttach.checklistTransaction[0].checklistTriggerAttachments = new List<ChecklistTriggerAttachment> { new ChecklistTriggerAttachment
                { OPERATION_ID = (int)CEnumerator.AttachmentOperation.New, CHECKLIST_TRIGGER_ID = iTrigger, CHECKLIST_ITEM_ID = iItem, FILE_NAME = "evidence.txt", FILE_URL = sEvidence } };
            // (CDocument.ManageFile's linking look-up finds no document of the stored file and adds MODULE_DOCUMENT 258 as a warning.)
            Assert.Equal(new[] { "The document of the file could not be read, so the drawing references kept for its name were not linked." }, oGateway.UpdateTriggeredChecklist(oAttach).ProcessDetails.SelectMany(d => d.Errors));
            System.Func<List<List<BaseDataType>>> fImages = () => oGateway.GetCheckListTriggerDetails(TestSession.Request(sToken, ("CHECKLIST_TRIGGER_ID", (long)iTrigger), ("EXCLUDE_THUMBNAIL", 1L))).DataList["IMAGES"];
            List<BaseDataType> oImage = fImages().Single();
            Assert.Equal("evidence.txt", TestSession.Field(oImage, "FILE_NAME"));
            oAttach.checklistTransaction[0].checklistTriggerAttachments = new List<ChecklistTriggerAttachment> { new ChecklistTriggerAttachment { OPERATION_ID = (int)CEnumerator.AttachmentOperation.Replaced,
                CHECKLIST_TRIGGER_ID = iTrigger, CHECKLIST_ITEM_ID = iItem, TRIGGER_ATTACHMENTS_ID = System.Convert.ToInt32(TestSession.Field(oImage, "TRIGGER_ATTACHMENTS_ID")) } };
            TestSession.AssertSucceeded(oGateway.UpdateTriggeredChecklist(oAttach));
            Assert.Empty(fImages());
            oAttach.checklistTransaction[0].checklistTriggerAttachments[0] = new ChecklistTriggerAttachment { OPERATION_ID = (int)CEnumerator.AttachmentOperation.New, CHECKLIST_TRIGGER_ID = iTrigger, CHECKLIST_ITEM_ID = iItem, FILE_ID = 999999999 };
            Assert.Contains("The file of the attachment was not found.", oGateway.UpdateTriggeredChecklist(oAttach).ProcessDetails.SelectMany(d => d.Errors));
            DataRequest oCommon = TestSession.Request(sToken, ("OBJECT_TYPE", 0L));
            oCommon.objectProperties.Add(new ObjectProperty { PROPERTY = "OBJECT_ID", PROPERTY_VALUE = Newtonsoft.Json.Linq.JArray.FromObject(new[] { iDoc }) });
            Assert.Equal(new[] { iChecklist.ToString(), iOther.ToString() }, oGateway.GetCommonTriggerCheckList(oCommon).DataList["TRIGGER_HEADER"].Select(r => System.Convert.ToString(TestSession.Field(r, "CHECKLIST_ID"))));

            System.Func<int, ChecklistClosureRequest> fClose = iId => new ChecklistClosureRequest { Token = sToken,
                checklistClosureDetails = new List<ChecklistClosureDetail> { new ChecklistClosureDetail { PROCESS_ID = 1, CHECKLIST_TRIGGER_ID = iId, CHECKLIST_REMARKS = "closed" } } };
            Assert.Contains("The triggered checklist was not found.", oGateway.CloseChecklist(fClose(999999999)).ProcessDetails.SelectMany(d => d.Errors));
            TestSession.AssertSucceeded(oGateway.CloseChecklist(fClose(iTrigger)));
            DataResponse oTrigger = oGateway.GetCheckListTriggerDetails(TestSession.Request(sToken, ("CHECKLIST_TRIGGER_ID", (long)iTrigger), ("EXCLUDE_THUMBNAIL", 1L)));
            Assert.Equal("closed", TestSession.Field(oTrigger.DataList["CHECKLIST_TRIGGER_HEADER"].Single(), "CHECKLIST_REMARKS"));
            Assert.Equal("passed", TestSession.Field(oTrigger.DataList["CHECKLIST_TRIGGER_DETAILS"].Single(), "ITEM_REMARKS"));
            Assert.Empty(oTrigger.DataList["IMAGES"]);
            Assert.Equal(new[] { "1", "0" }, fHistoryOf("CHECKLIST_HEADER", "CHECKLIST_STATUS"));
            Assert.Contains("The triggered checklist is closed and cannot be changed.", oGateway.UpdateTriggeredChecklist(fFill()).ProcessDetails.SelectMany(d => d.Errors));

            // The second checklist triggered on the document is closed by the automatic close of the document's checklists pending with ADMIN.
            TestSession.AssertSucceeded(oGateway.AutoCloseChecklist(new ChecklistAutoClosureRequest { Token = sToken, checklistAutoClosureDetails = new List<ChecklistAutoClosureDetail>
                { new ChecklistAutoClosureDetail { PROCESS_ID = 1, TRIGGER_OBJECT_ID = iDoc, TRIGGER_OBJECT_TYPE = 0, VALIDATE_EVENT = System.DateTime.Now } } }));
            Assert.Equal(new[] { "closed", "Auto close" }, fHistoryOf("CHECKLIST_HEADER", "CHECKLIST_REMARKS"));

            // An assigned checklist is not removed (BizLogic_Checklist 17); its assignment, triggered, is kept inactive and its run removed (CHECKLIST #10/#9/#2/#4/#3@CChecklist.ManageManualChecklistAssignment).
            Grant(sToken, CEnumerator.Masters.Security.DELETE);
            Assert.Contains("The checklist is in use and cannot be removed.", oGateway.RemoveCheckList(Checklist(sToken, iOther, "")).ProcessDetails.SelectMany(d => d.Errors));
            int iOtherAssignment = System.Convert.ToInt32(TestSession.Field(oGateway.GetAssignedChecklists(TestSession.Request(sToken, ("OBJECT_ID", (long)iDoc), ("OBJECT_TYPE", 0L))).DataList["ASSIGN_HEADER"]
                .Single(r => iOther.ToString().Equals(System.Convert.ToString(TestSession.Field(r, "CHECKLIST_ID")))), "CHECKLIST_ASSIGN_ID"));
            TestSession.AssertSucceeded(oGateway.ManageManualChecklistAssignment(Assignment(sToken, iOther, iDoc, iOtherAssignment, CEnumerator.Operations.Delete)));
            Assert.Equal(new[] { iChecklist + " 1", iOther + " 0" }, oGateway.GetAssignedChecklists(TestSession.Request(sToken, ("OBJECT_ID", (long)iDoc), ("OBJECT_TYPE", 0L))).DataList["ASSIGN_HEADER"]
                .Select(r => System.Convert.ToString(TestSession.Field(r, "CHECKLIST_ID")) + " " + System.Convert.ToString(TestSession.Field(r, "IS_ACTIVE"))));
            Assert.Equal(new[] { iChecklist.ToString() }, fTriggered().DataList["TRIGGER_HEADER"].Select(r => System.Convert.ToString(TestSession.Field(r, "CHECKLIST_ID"))));
        }

        /// <summary>GetTriggeredCheckLists answers with the files attached to the check points (CHECKLIST_ATTACHMENT_DETAILS) beside the triggered checklists and their check points.</summary>
        [Fact]
        public void TriggeredChecklistsComeWithTheirAttachments()
        {
            string sToken = TestSession.Open(53906);
            DataResponse oTriggered = new GateWay.CChecklist().GetTriggeredCheckLists(TestSession.Request(sToken, ("OBJECT_ID", 999999999L), ("OBJECT_TYPE", 0L)));
            Assert.Equal(new[] { "CHECKLIST_ATTACHMENT_DETAILS", "TRIGGER_DETAILS", "TRIGGER_HEADER" }, oTriggered.DataList.Keys.OrderBy(k => k));
        }

        /// <summary>
        /// With rule texts: ManageCustomCharClassObjectLink links a class to a document organisation, whose documents' table
        /// pair takes its characteristic as a field (ManageObjectCustomProperty, which builds the view CUSTOM_OBJECT_CHAR_DETAILS over the
        /// per-object-type tables, BIZLOGIC #73-#75), where a value SaveCustomProperties writes on a document of it shows;
        /// ManageAutoChecklistAssignment makes the assignment of the checklist whose rule text meets that value active again
        /// (#4/#14@CChecklist.ManageAutoChecklistAssignment), assigns another whose rule it meets for the first time, and assigns not the one whose rule does not,
        /// read back through GetAssignedChecklists. A workflow started on a document that meets the rules of its active assignments triggers
        /// their checklists (GetTriggeredCheckLists, GetTriggredItemStatus); one started on a document that does not triggers none.
        /// </summary>
        [Fact]
        public void ChecklistRulesOnCustomValuesAssignChecklists()
        {
            string sToken = TestSession.Open(66800);
            Grant(sToken, CEnumerator.Masters.Security.CREATE, CEnumerator.Masters.Security.VIEW, CEnumerator.Masters.Security.Edit);
            int iChar = System.Convert.ToInt32(TestSession.Scalar("INSERT INTO CUSTOM_CHAR_MSTR (CHAR_ID, CHAR_NAME, FIELD_NAME, DATA_TYPE, FIELD_SIZE) SELECT greatest(coalesce(max(CHAR_ID), 0) + 1, 66800), 'Area', 'CL_AREA', {0}::int, 20 FROM CUSTOM_CHAR_MSTR RETURNING CHAR_ID",
                ((int)CEnumerator.DBManager.DataTypes.String).ToString()));
            // Its class, linked to the vendors' document organisation (1), whose documents take it as a field.
            MasterSetupTests.Grant(sToken, CEnumerator.Objects.CUSTOM_PROPERTIES, CEnumerator.Masters.Security.ADD);
            string sClass = TestSession.Unique("Areas");
            TestSession.AssertSucceeded(new GateWay.CMaster().CreateCustomCharClassMaster(new Wrench_DataContract.Master.CustomCharClassMasterRequest { Token = sToken, oCustomCharClassMaster = new List<Wrench_DataContract.Master.CustomCharClassMaster> { new Wrench_DataContract.Master.CustomCharClassMaster { PROCESS_ID = 1, CLASS_NAME = sClass } } }));
            int iClass = System.Convert.ToInt32(TestSession.Scalar("SELECT CLASS_ID FROM CUSTOM_CLASS_MSTR WHERE CLASS_NAME = {0}", sClass));
            TestSession.AssertSucceeded(new GateWay.CCustomProperties().ManageCustomCharClassLink(new Wrench_DataContract.CustomProperties.CustomCharClassLinkMasterRequest { Token = sToken, customCharClassLinkMaster = new List<Wrench_DataContract.CustomProperties.CustomCharClassLinkMaster> { new Wrench_DataContract.CustomProperties.CustomCharClassLinkMaster { PROCESS_ID = 1, CLASS_ID = iClass,
                customCharClassChars = new List<Wrench_DataContract.CustomProperties.CustomCharClassChars> { new Wrench_DataContract.CustomProperties.CustomCharClassChars { CHAR_ID = iChar, OPERATION_ID = 0 } } } } }));
            TestSession.AssertSucceeded(MasterSetupTests.LinkClass(sToken, (int)CEnumerator.Modules.DOC_ORGANIZATION, 1, iClass));
            new DocumentTests();
            CDocument oDocument = DocumentTests.SignedIn(66801, out CBaton oBaton);
            DataSet oDoc = DocumentTests.AddInput(oDocument, TestSession.Unique("DOC").Replace(' ', '-'));
            oDoc.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"] = "1";
            Assert.Equal(ReturnCode.Success, oDocument.AddDocument(ref oDoc));
            int iDoc = System.Convert.ToInt32(oDoc.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
            System.Action<string> fArea = sArea =>
            {
                CCustomProperties oCustom = new CCustomProperties(ref oBaton);
                DataSet oInput = oCustom.GetSchemaSaveCustomProperties();
                DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
                oRow["PROCESS_ID"] = 1; oRow["OBJECT_ID"] = iDoc; oRow["OBJECT_TYPE"] = 0; oRow["OBJECT_REV_NO"] = System.DBNull.Value;
                oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
                oRow = oInput.Tables["INPUT_PROPERTIES"].NewRow();
                oRow["PROCESS_ID"] = 1; oRow["CHAR_FIELD"] = "CL_AREA"; oRow["CHAR_VALUE"] = sArea;
                oInput.Tables["INPUT_PROPERTIES"].Rows.Add(oRow);
                oInput.AcceptChanges();
                Assert.True(oCustom.SaveCustomProperties(ref oInput) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            };
            fArea("North");
            Assert.Equal("North", TestSession.Scalar("SELECT CL_AREA FROM CUSTOM_OBJECT_CHAR_DETAILS WHERE OBJECT_TYPE = 0 AND OBJECT_ID = {0}::int", iDoc.ToString()));

            // Three checklists with a rule on the area each (CL_AREA = North, South, North): the automatic assignment assigns the first and third.
            GateWay.CChecklist oGateway = new GateWay.CChecklist();
            int[] aiChecklists = new int[3];
            string[] asAreas = { "North", "South", "North" };
            for (int i = 0; i < 3; i++)
            {
                ProcessResponse oCreated = oGateway.CreateCheckList(Checklist(sToken, null, TestSession.Unique("CL")));
                TestSession.AssertSucceeded(oCreated);
                aiChecklists[i] = oCreated.ObjectInfo[0].ObjectId;
                int iItem = System.Convert.ToInt32(TestSession.Scalar("SELECT CHECKLIST_ITEM_ID FROM CHECKLIST_ITEM_DETAILS WHERE CHECKLIST_ID = {0}::int", aiChecklists[i].ToString()));
                ChecklistRuleRequest oRule = Rule(sToken, aiChecklists[i], iItem, "AREA " + asAreas[i]);
                oRule.checklistRule[0].checklistRuleHeader.VALIDATE_EVENT = (int)CEnumerator.MessageEvent.Create;
                oRule.checklistRule[0].checklistRuleDetails = new List<ChecklistRuleDetails> { new ChecklistRuleDetails
                    { OPERATION_ID = (int)CEnumerator.Operation.Insert, SL_NO = 1, PROPERTY_ID = iChar, PROPERTY_TYPE = (int)CEnumerator.PersonalFolder.PropertyType.Custom, OPERATOR = (int)CEnumerator.Utilities.Operator.Equal, PROPERTY_VALUE = asAreas[i] } };
                TestSession.AssertSucceeded(oGateway.CreateCheckListRule(oRule));
            }
            // A document is object type 0, as ProcessCheckList's callers pass it (CDocument.AddDocument/.Checkin). The automatic assignment assigns the
            // checklists whose rule the document meets; in the South it makes those of the North inactive (#10/#11/#13@CChecklist.ManageAutoChecklistAssignment) and
            // assigns the second; back in the North it makes the first and third active again (#14@CChecklist.ManageAutoChecklistAssignment), the second inactive.
            System.Func<string[]> fAuto = () =>
            {
                TestSession.AssertSucceeded(oGateway.ManageAutoChecklistAssignment(new ChecklistTransactionRequest { Token = sToken, checklistTransaction = new List<ChecklistTransaction> { new ChecklistTransaction
                    { PROCESS_ID = 1, checklistTransactionHeader = new ChecklistTransactionHeader { OBJECT_ID = iDoc, OBJECT_TYPE = 0 } } } }));
                return oGateway.GetAssignedChecklists(TestSession.Request(sToken, ("OBJECT_ID", (long)iDoc), ("OBJECT_TYPE", 0L))).DataList["ASSIGN_HEADER"]
                    .Select(r => System.Convert.ToString(TestSession.Field(r, "CHECKLIST_ID")) + " " + System.Convert.ToString(TestSession.Field(r, "IS_ACTIVE"))).OrderBy(s => s.Length).ThenBy(s => s).ToArray();
            };
            Assert.Equal(new[] { aiChecklists[0] + " 1", aiChecklists[2] + " 1" }, fAuto());
            fArea("South");
            Assert.Equal(new[] { aiChecklists[0] + " 0", aiChecklists[1] + " 1", aiChecklists[2] + " 0" }, fAuto());
            fArea("North");
            Assert.Equal(new[] { aiChecklists[0] + " 1", aiChecklists[1] + " 0", aiChecklists[2] + " 1" }, fAuto());

            // A workflow started (RUN_ASSIGN) on a new document of the North, assigned as above, triggers the checklists of the North: the
            // trigger's query (#14@CChecklist.TriggerChecklist) joins the document's custom values as #4@CChecklist.ManageAutoChecklistAssignment does. A document moved to the
            // West (no rule's area) after its assignment starts too, and its assignments' rules, not met, trigger nothing.
            foreach (string sArea in new[] { "North", "West" })
            {
                WorkflowTests.Started(sArea == "North" ? 66810 : 66820, (_, oAdd) => oAdd.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"] = "1", (_, iStarted) =>
                {
                    iDoc = iStarted;
                    fArea("North");
                    Assert.Equal(new[] { aiChecklists[0] + " 1", aiChecklists[2] + " 1" }, fAuto());
                    fArea(sArea);
                });
                DataResponse oTriggered = oGateway.GetTriggeredCheckLists(TestSession.Request(sToken, ("OBJECT_ID", (long)iDoc), ("OBJECT_TYPE", 0L)));
                Assert.Equal(sArea == "North" ? new[] { aiChecklists[0].ToString(), aiChecklists[2].ToString() } : new string[0],
                    oTriggered.DataList["TRIGGER_HEADER"].Select(r => System.Convert.ToString(TestSession.Field(r, "CHECKLIST_ID"))));
                if (sArea == "North")
                {
                    // GetTriggredItemStatus answers the status of the items of the triggers given, narrowed to the items given (#76@CChecklist.GetTriggredItemStatus).
                    List<BaseDataType> oItem = oTriggered.DataList["TRIGGER_DETAILS"][0];
                    DataResponse oStatus = oGateway.GetTriggredItemStatus(TestSession.Request(sToken,
                        ("CHECKLIST_TRIGGER_IDS", Newtonsoft.Json.Linq.JArray.FromObject(oTriggered.DataList["TRIGGER_HEADER"].Select(r => System.Convert.ToInt64(TestSession.Field(r, "CHECKLIST_TRIGGER_ID"))))),
                        ("CHECKLIST_ITEM_ID", Newtonsoft.Json.Linq.JArray.FromObject(new[] { System.Convert.ToInt64(TestSession.Field(oItem, "CHECKLIST_ITEM_ID")) }))));
                    Assert.Equal(System.Convert.ToString(TestSession.Field(oItem, "CHECKLIST_TRIGGER_ID")), System.Convert.ToString(TestSession.Field(oStatus.DataList["TRIGGRED_ITEM_STATUS"].Single(), "CHECKLIST_TRIGGER_ID")));
                }
            }
            // A request naming no trigger is refused (ACTIVITY 2@CChecklist.GetTriggredItemStatus; the gateway then reads the null response, as its code has it).
            Assert.Contains("Give the ids of the triggered checklists.", oGateway.GetTriggredItemStatus(TestSession.Request(sToken)).ProcessDetails.SelectMany(d => d.Errors));
        }

        /// <summary>
        /// On a task: ManageAutoChecklistAssignment on a task (object type 1) assigns the checklist whose task rule the task meets
        /// (CHECKLIST #5/#6@CChecklist.ManageAutoChecklistAssignment), not the one whose rule it does not, and passes it on, inherited from the task, to the document
        /// linked to the task (DMSMAIN #1@CChecklist.ManageAutoChecklistAssignment), read back through GetAssignedChecklists; a second call keeps both (#14/#7@CChecklist.ManageAutoChecklistAssignment).
        /// </summary>
        [Fact]
        public void ChecklistRulesATaskMeetsAssignChecklistsToItsDocuments()
        {
            GateWay.CChecklist oGateway = new GateWay.CChecklist();
            int iChecklist = CreatedChecklist(oGateway, 74380, out string sToken);
            Grant(sToken, CEnumerator.Masters.Security.CREATE, CEnumerator.Masters.Security.VIEW, CEnumerator.Masters.Security.Edit);
            ProcessResponse oOther = oGateway.CreateCheckList(Checklist(sToken, null, TestSession.Unique("CL")));
            TestSession.AssertSucceeded(oOther);
            int[] aiChecklists = { iChecklist, oOther.ObjectInfo[0].ObjectId };
            CBaton oBaton = ProjectTests.SignedIn(74381);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Assert.Equal(ReturnCode.Success, PlanningTests.CreateTask(oWBS, PlanningTests.WBSForTasks(oBaton, "ADMIN", 74382, 74380, "CLA"), "Inspect", 74390, out int iTask));
            // A document linked to the task (WBS_OBJECTS, object type 0) by ManageTask's update (INPUT_TASK_RELATED_ITEMS_CREATE).
            int iDoc = PlanningTests.RelatedDocument(74385);
            Assert.Equal(ReturnCode.Success, PlanningTests.RelateDocument(oWBS, iTask, iDoc));
            // Task rules (object type 1) on the task's columns (WD, WBS_DETAILS): the first checklist's names the task, the second's another.
            for (int i = 0; i < 2; i++)
            {
                ChecklistRuleRequest oRule = Rule(sToken, aiChecklists[i], System.Convert.ToInt32(TestSession.Scalar("SELECT CHECKLIST_ITEM_ID FROM CHECKLIST_ITEM_DETAILS WHERE CHECKLIST_ID = {0}::int", aiChecklists[i].ToString())), "TASK " + i);
                oRule.checklistRule[0].checklistRuleHeader.OBJECT_TYPE = (int)CEnumerator.CMObjectType.Task;
                oRule.checklistRule[0].checklistRuleHeader.RULE_TEXT = "WD.TASK_ID = " + (i == 0 ? iTask : -iTask);
                TestSession.AssertSucceeded(oGateway.CreateCheckListRule(oRule));
            }
            System.Func<long, long, string[]> fAssigned = (iObject, iType) => oGateway.GetAssignedChecklists(TestSession.Request(sToken, ("OBJECT_ID", iObject), ("OBJECT_TYPE", iType))).DataList["ASSIGN_HEADER"]
                .Select(r => TestSession.Field(r, "CHECKLIST_ID") + " " + TestSession.Field(r, "IS_ACTIVE") + " " + TestSession.Field(r, "ASSIGN_TYPE")).ToArray();
            for (int iCall = 0; iCall < 2; iCall++)
            {
                TestSession.AssertSucceeded(oGateway.ManageAutoChecklistAssignment(new ChecklistTransactionRequest { Token = sToken, checklistTransaction = new List<ChecklistTransaction> { new ChecklistTransaction
                    { PROCESS_ID = 1, checklistTransactionHeader = new ChecklistTransactionHeader { OBJECT_ID = iTask, OBJECT_TYPE = (int)CEnumerator.CMObjectType.Task } } } }));
                Assert.Equal(new[] { iChecklist + " 1 1" }, fAssigned(iTask, (long)CEnumerator.CMObjectType.Task));
                Assert.Equal(new[] { iChecklist + " 1 2" }, fAssigned(iDoc, 0L));
            }
        }

        /// <summary>A checklist made through the gateway by ADMIN, signed in as iLoginId and given the Create right on checklists.</summary>
        private static int CreatedChecklist(GateWay.CChecklist oGateway, int iLoginId, out string sToken)
        {
            sToken = TestSession.Open(iLoginId);
            Grant(sToken, CEnumerator.Masters.Security.CREATE);
            ProcessResponse oCreated = oGateway.CreateCheckList(Checklist(sToken, null, TestSession.Unique("CL")));
            TestSession.AssertSucceeded(oCreated);
            return oCreated.ObjectInfo[0].ObjectId;
        }

        /// <summary>A check point the request adds, removes or rewrites by hand on a checklist assignment.</summary>
        private static ChecklistTransactionRequest Checkpoint(string sToken, int iAssignment, int iItem, string sDescription, CEnumerator.ClientState eOperation)
        {
            return new ChecklistTransactionRequest { Token = sToken, checklistTransaction = new List<ChecklistTransaction> { new ChecklistTransaction
                { PROCESS_ID = 1, checklistTransactionDetails = new List<ChecklistTransactionDetail> { new ChecklistTransactionDetail
                    { CHECKLIST_ASSIGN_ID = iAssignment, CHECKLIST_ITEM_ID = iItem, MANUAL_ITEM_DESCRIPTION = sDescription, OPERATION_ID = (int)eOperation } } } } };
        }

        /// <summary>
        /// A checklist is assigned to a task only by a user who holds the task's SetChecklist right on its genealogy node (CAN_ASSIGN_CHEKLIST,
        /// as a document's) and reaches the task's users, and a check point is removed by hand from a task's checklist (object type 1) only with its MANAGE_CHECKLIST
        /// right (CAN_UPDATE_MULT_CHECKLIST, as a document's MAINTAIN_CHECKPOINTS); removing the task's assignment makes its users' inactive.
        /// </summary>
        [Fact]
        public void ManualCheckpointsOnATasksChecklistNeedTheTasksChecklistRight()
        {
            GateWay.CChecklist oGateway = new GateWay.CChecklist();
            int iChecklist = CreatedChecklist(oGateway, 71380, out string sToken);
            CBaton oBaton = ProjectTests.SignedIn(71381);
            int iWBSId = PlanningTests.WBSForTasks(oBaton, "ADMIN", 71382, 71380, "CLT");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            Assert.Equal(ReturnCode.Success, PlanningTests.CreateTask(oWBS, iWBSId, "Inspect", 71390, out int iTask));
            // The task is given a resource of its project (ManageResource) as its user, with ADMIN, who keeps the task's rights (INPUT_TASK_ACCESS_RESOURCES_CREATE).
            string sUser = TestSession.Unique("U40");
            TestSession.Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME) VALUES (71391, {0}, {0}) RETURNING USER_ID", sUser);
            CProjects oProjects = new CProjects(ref oBaton);
            Assert.Equal(ReturnCode.Success, oProjects.ManageResource(ProjectTests.ResourcesInput(oProjects, System.Convert.ToInt32(TestSession.Scalar("SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = {0}::int", iWBSId.ToString())), new[] { sUser })));
            DataSet oUsers = PlanningTests.TaskInput(oWBS, TaskOperations.Update, iTask);
            oUsers.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows.Add(1, "ADMIN");
            oUsers.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows.Add(1, sUser);
            Assert.True(oWBS.ManageTask(ref oUsers, TaskOperations.Update) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // A checklist is assigned to a task (the checklist type 1, a project task, as both validators read it) only with the task's
            // SetChecklist right, passed on to the task's users (TASKMANAGER #1@CChecklist.ManageManualChecklistAssignment: GetAssignedChecklists of the user, object type 2)
            // and triggered again on the task and the tasks under it (CHECKLIST #6@CChecklist.ManageManualChecklistAssignment).
            string sChecklist = iChecklist.ToString();
            ChecklistTransactionRequest oAssign = Assignment(sToken, iChecklist, iTask, null, CEnumerator.Operations.Save);
            oAssign.checklistTransaction[0].checklistTransactionHeader.OBJECT_TYPE = (int)CEnumerator.CMObjectType.Task;
            Assert.Contains(oGateway.ManageManualChecklistAssignment(oAssign).ProcessDetails.SelectMany(d => d.Errors), e => e.Contains("the right to assign checklists"));
            PlanningTests.GrantTaskRights(71385, 71390, "ADMIN", CEnumerator.Task.Security.SetChecklist);
            TestSession.AssertSucceeded(oGateway.ManageManualChecklistAssignment(oAssign));
            DataResponse oRead = oGateway.GetAssignedChecklists(TestSession.Request(sToken, ("OBJECT_ID", (long)iTask), ("OBJECT_TYPE", (long)CEnumerator.CMObjectType.Task)));
            Assert.Equal(sChecklist, System.Convert.ToString(TestSession.Field(oRead.DataList["ASSIGN_HEADER"].Single(), "CHECKLIST_ID")));
            int iAssignment = System.Convert.ToInt32(TestSession.Field(oRead.DataList["ASSIGN_HEADER"].Single(), "CHECKLIST_ASSIGN_ID"));
            System.Func<string> fOfUser = () => string.Join("|", oGateway.GetAssignedChecklists(TestSession.Request(sToken, ("OBJECT_ID", 71391L), ("OBJECT_TYPE", (long)CEnumerator.CMObjectType.User)))
                .DataList["ASSIGN_HEADER"].Select(r => TestSession.Field(r, "CHECKLIST_ID") + " " + TestSession.Field(r, "IS_ACTIVE")));
            Assert.Equal(sChecklist + " 1", fOfUser());

            ProcessResponse oRefused = oGateway.ManageManualCheckpointAssignment(Checkpoint(sToken, iAssignment, 1, "Site photos", CEnumerator.ClientState.NEW_ADD_TO_ALL));
            Assert.Contains(oRefused.ProcessDetails.SelectMany(d => d.Errors), e => e.Contains("the right to update multiple checklist"));
            PlanningTests.GrantTaskRights(71385, 71390, "ADMIN", CEnumerator.Task.Security.SetChecklist, CEnumerator.Task.Security.MANAGE_CHECKLIST);
            TestSession.AssertSucceeded(oGateway.ManageManualCheckpointAssignment(Checkpoint(sToken, iAssignment, 1, "Site photos", CEnumerator.ClientState.NEW_ADD_TO_ALL)));
            int iCheckpoint = System.Convert.ToInt32(TestSession.Scalar("SELECT CHECKLIST_ITEM_ID FROM CHECKLIST_ASSIGNMENT_DTL WHERE CHECKLIST_ASSIGN_ID = {0}::int", iAssignment.ToString()));
            TestSession.AssertSucceeded(oGateway.ManageManualCheckpointAssignment(Checkpoint(sToken, iAssignment, iCheckpoint, null, CEnumerator.ClientState.DELETE)));
            Assert.Equal("0", TestSession.Scalar("SELECT COUNT(*) FROM CHECKLIST_ASSIGNMENT_DTL WHERE CHECKLIST_ASSIGN_ID = {0}::int", iAssignment.ToString()).ToString());
            // Removing the task's assignment makes the user's inactive.
            ChecklistTransactionRequest oRemove = Assignment(sToken, iChecklist, iTask, iAssignment, CEnumerator.Operations.Delete);
            oRemove.checklistTransaction[0].checklistTransactionHeader.OBJECT_TYPE = (int)CEnumerator.CMObjectType.Task;
            TestSession.AssertSucceeded(oGateway.ManageManualChecklistAssignment(oRemove));
            Assert.Equal(sChecklist + " 0", fOfUser());
        }

        /// <summary>
        /// Checklists assigned directly to a user (object type 2) are read back active on the user by GetAssignedChecklists and
        /// triggered again on him (CHECKLIST #7@CChecklist.ManageManualChecklistAssignment); one removed is taken off the user (never triggered: #1@CChecklist.ManageManualChecklistAssignment), the other kept.
        /// </summary>
        [Fact]
        public void ChecklistsAssignedToAUserAreReadBackAndOneIsRemoved()
        {
            GateWay.CChecklist oGateway = new GateWay.CChecklist();
            int iChecklist = CreatedChecklist(oGateway, 73370, out string sToken);
            ProcessResponse oOther = oGateway.CreateCheckList(Checklist(sToken, null, TestSession.Unique("CL")));
            TestSession.AssertSucceeded(oOther);
            int[] aiChecklists = { iChecklist, oOther.ObjectInfo[0].ObjectId };
            int iUser = System.Convert.ToInt32(TestSession.Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN'"));
            System.Func<int, int?, CEnumerator.Operations, ChecklistTransactionRequest> fOnUser = (iId, iAssignment, eOperation) =>
            {
                ChecklistTransactionRequest oRequest = Assignment(sToken, iId, iUser, iAssignment, eOperation);
                oRequest.checklistTransaction[0].checklistTransactionHeader.OBJECT_TYPE = (int)CEnumerator.CMObjectType.User;
                return oRequest;
            };
            System.Func<List<List<BaseDataType>>> fOfUser = () => oGateway.GetAssignedChecklists(TestSession.Request(sToken, ("OBJECT_ID", (long)iUser), ("OBJECT_TYPE", (long)CEnumerator.CMObjectType.User)))
                .DataList["ASSIGN_HEADER"].Where(r => aiChecklists.Contains(System.Convert.ToInt32(TestSession.Field(r, "CHECKLIST_ID")))).OrderBy(r => System.Convert.ToInt32(TestSession.Field(r, "CHECKLIST_ID"))).ToList();
            foreach (int iId in aiChecklists)
            {
                TestSession.AssertSucceeded(oGateway.ManageManualChecklistAssignment(fOnUser(iId, null, CEnumerator.Operations.Save)));
            }
            Assert.Equal(new[] { aiChecklists[0] + " 1", aiChecklists[1] + " 1" }, fOfUser().Select(r => TestSession.Field(r, "CHECKLIST_ID") + " " + TestSession.Field(r, "IS_ACTIVE")));

            int iAssignment = System.Convert.ToInt32(TestSession.Field(fOfUser()[0], "CHECKLIST_ASSIGN_ID"));
            TestSession.AssertSucceeded(oGateway.ManageManualChecklistAssignment(fOnUser(iChecklist, iAssignment, CEnumerator.Operations.Delete)));
            Assert.Equal(new[] { aiChecklists[1] + " 1" }, fOfUser().Select(r => TestSession.Field(r, "CHECKLIST_ID") + " " + TestSession.Field(r, "IS_ACTIVE")));
        }

        /// <summary>
        /// Check points added by hand to a checklist assigned to a document (ManageManualCheckpointAssignment, given the
        /// document's MAINTAIN_CHECKPOINTS right on its genealogy node) are written to the assignment once each; a description
        /// the assignment already has is refused.
        /// </summary>
        [Fact]
        public void ManualCheckpointsAreAddedToADocumentsChecklistOnceEach()
        {
            GateWay.CChecklist oGateway = new GateWay.CChecklist();
            int iChecklist = CreatedChecklist(oGateway, 69400, out string sToken);
            new DocumentTests();
            CDocument oDocument = DocumentTests.SignedIn(69401, out CBaton oBaton);
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (69400, 0, 1, 'DOCS69400', 'Documents', '69400') ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            TestSession.Query("INSERT INTO DP_LEVEL_DOC (GENO_KEY, ALLOW_ADD_DUMMY_DOC_NO, GENO_CORRES) VALUES (69400, 0, 1) ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            DataSet oInput = DocumentTests.AddInput(oDocument, TestSession.Unique("DOC").Replace(' ', '-'));
            oInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] = 69400;
            Assert.NotEqual(ReturnCode.Failure, oDocument.AddDocument(ref oInput));
            int iDoc = System.Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
            TestSession.GrantOnNode(oBaton, 69400, "ADMIN", (int)CEnumerator.Document.Security.SetChecklist, (int)CEnumerator.Document.Security.MAINTAIN_CHECKPOINTS);
            TestSession.AssertSucceeded(oGateway.ManageManualChecklistAssignment(Assignment(sToken, iChecklist, iDoc, null, CEnumerator.Operations.Save)));
            DataResponse oRead = oGateway.GetAssignedChecklists(TestSession.Request(sToken, ("OBJECT_ID", (long)iDoc), ("OBJECT_TYPE", 0L)));
            int iAssignment = System.Convert.ToInt32(TestSession.Field(oRead.DataList["ASSIGN_HEADER"].Single(), "CHECKLIST_ASSIGN_ID"));

            string[] asCheckpoints = { "Cover sheet signed", "Drawing list attached", "Cover sheet signed" };
            for (int i = 0; i < asCheckpoints.Length; i++)
            {
                ProcessResponse oAdded = oGateway.ManageManualCheckpointAssignment(Checkpoint(sToken, iAssignment, 1, asCheckpoints[i], CEnumerator.ClientState.NEW_ADD_TO_ALL));
                if (i < 2)
                {
                    TestSession.AssertSucceeded(oAdded);
                }
                else
                {
                    Assert.Contains(oAdded.ProcessDetails.SelectMany(d => d.Errors), e => e.StartsWith("The check point is already in the checklist assignment"));
                }
            }
            string sRead = "SELECT string_agg(MANUAL_ITEM_DESCRIPTION, '|' ORDER BY CHECKLIST_ITEM_ID) FROM CHECKLIST_ASSIGNMENT_DTL WHERE IS_MANUAL = 1 AND CHECKLIST_ASSIGN_ID = {0}";
            Assert.Equal("Cover sheet signed|Drawing list attached", System.Convert.ToString(TestSession.Scalar(sRead, iAssignment.ToString())));

            // A check point removed by hand (DELETE) leaves the assignment's other one.
            int iDrawingList = System.Convert.ToInt32(TestSession.Scalar("SELECT CHECKLIST_ITEM_ID FROM CHECKLIST_ASSIGNMENT_DTL WHERE CHECKLIST_ASSIGN_ID = {0} AND MANUAL_ITEM_DESCRIPTION = 'Drawing list attached'", iAssignment.ToString()));
            // A rewritten description (NEW) that a check point under the same parent has is refused (#27@CChecklist.ValidateManageManualCheckpointAssignment), as is one of an unknown check point.
            Assert.Contains(oGateway.ManageManualCheckpointAssignment(Checkpoint(sToken, iAssignment, iDrawingList, "Cover sheet signed", CEnumerator.ClientState.NEW)).ProcessDetails.SelectMany(d => d.Errors), e => e.StartsWith("The check point is already in the checklist assignment"));
            Assert.Contains(oGateway.ManageManualCheckpointAssignment(Checkpoint(sToken, iAssignment, 999999999, "Site photos", CEnumerator.ClientState.NEW)).ProcessDetails.SelectMany(d => d.Errors), e => e == "The check point was not found in the checklist assignment.");
            TestSession.AssertSucceeded(oGateway.ManageManualCheckpointAssignment(Checkpoint(sToken, iAssignment, iDrawingList, null, CEnumerator.ClientState.DELETE)));
            Assert.Equal("Cover sheet signed", System.Convert.ToString(TestSession.Scalar(sRead, iAssignment.ToString())));
            // A request with no check points is refused as a missing input (Utility 2, WrenchMessage EMPTY_INPUT).
            Assert.Equal(new[] { "The input is missing." }, oGateway.ManageManualCheckpointAssignment(new ChecklistTransactionRequest { Token = sToken,
                checklistTransaction = new List<ChecklistTransaction> { new ChecklistTransaction { PROCESS_ID = 1 } } }).ProcessDetails.SelectMany(d => d.Errors));
        }

        /// <summary>
        /// UpdateDocument given a value of a field that no characteristic has (DOCUMENT_CUSTOM_PROPERTY) leaves it out of the
        /// check of values already held (CChecklist.RemoveAllExistingCustomPropertyColumnNames, which takes the field as a column):
        /// the update is made.
        /// </summary>
        [Fact]
        public void AFieldOfNoCharacteristicGivenToAnUpdateReachesNoQuery()
        {
            new DocumentTests();
            CDocument oDocument = DocumentTests.SignedIn(66830, out CBaton oBaton);
            DataSet oDoc = DocumentTests.AddInput(oDocument, TestSession.Unique("DOC").Replace(' ', '-'));
            Assert.Equal(ReturnCode.Success, oDocument.AddDocument(ref oDoc));
            string sDoc = oDoc.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString();
            DataSet oUpdate = oDocument.GetSchemaUpdateDocument();
            DataRow oEdit = oUpdate.Tables["INPUT_MAIN"].NewRow();
            oEdit["PROCESS_ID"] = "1";
            oEdit["IDOC_ID"] = sDoc;
            oEdit["DOC_DESCRIPTION"] = "Edited";
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(oEdit);
            oUpdate.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Add("1", sDoc, "0", "NO_SUCH_FIELD", "x", System.DBNull.Value);
            oBaton.Messages.Clear();
            Assert.True(oDocument.UpdateDocument(oUpdate) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal("Edited", TestSession.Scalar("SELECT DOC_DESCRIPTION FROM DOC_INFO WHERE IDOC_ID = {0}::int", sDoc));
        }
    }
}
