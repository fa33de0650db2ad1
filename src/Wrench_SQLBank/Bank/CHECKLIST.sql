--#3 CHECKLIST_RECORDS: the checklist rules of an object's kind that may trigger a checklist on it ({0} object id, {1} object type)
SELECT R.* FROM CHECKLIST_RULE_HEADER R WHERE R.OBJECT_TYPE = {1} AND {0} > 0
--#4@CChecklist.TriggerChecklist TriggerChecklist CHECKLIST_RULE_RECORDS: the checklists triggered on an object, in a status ({0} object id, {1} object type, {2} status)
SELECT H.* FROM CHECKLIST_TRIGGER_HDR H WHERE H.OBJECT_ID = {0} AND H.OBJECT_TYPE = {1} AND H.STATUS = {2}
--#1@CChecklist.TriggerChecklist TriggerChecklist ACTIVE_CHECKLIST_RECORDS: the items of the checklists triggered on an object, in a status ({0} object id, {1} object type, {2} status)
SELECT D.*, H.OBJECT_ID, H.OBJECT_TYPE FROM CHECKLIST_TRIGGER_DTL D INNER JOIN CHECKLIST_TRIGGER_HDR H ON H.CHECKLIST_TRIGGER_ID = D.CHECKLIST_TRIGGER_ID
WHERE H.OBJECT_ID = {0} AND H.OBJECT_TYPE = {1} AND H.STATUS = {2}
--#9@CChecklist.GetCheckListDetails GetCheckListDetails CHECKLIST_HEADER: the header of a checklist ({0} checklist id)
SELECT M.CHECKLIST_ID, M.RECURRING_TYPE, M.CHECKLIST_HEADER, M.CHECKLIST_FOOTER FROM CHECKLIST_MASTER M WHERE M.CHECKLIST_ID = {0}
--#10@CChecklist.GetCheckListDetails GetCheckListDetails CHECKLIST_ITEM_DETAILS: the items of a checklist, in their order ({0} checklist id)
SELECT D.* FROM CHECKLIST_ITEM_DETAILS D WHERE D.CHECKLIST_ID = {0} ORDER BY D.ITEM_LEVEL, D.SL_NO
--#13@CChecklist.UpdateChecklist UpdateChecklistHeaders: sets a checklist's header fields ({0} SET list, {1} checklist id)
UPDATE CHECKLIST_MASTER SET {0} WHERE CHECKLIST_ID = {1}
--#9@CChecklist.ManageCheckListUserGroupLink GET_CHECKLIST: the checklists with their root item's description ({0} the caller's filter condition, " AND (...)" or empty)
SELECT C.* FROM (SELECT M.CHECKLIST_ID, M.RECURRING_TYPE, M.CHECKLIST_HEADER, M.CHECKLIST_FOOTER, D.ITEM_DESCRIPTION FROM CHECKLIST_MASTER M JOIN CHECKLIST_ITEM_DETAILS D ON D.CHECKLIST_ITEM_ID = M.CHECKLIST_ID) C WHERE 1 = 1 {0} ORDER BY C.CHECKLIST_ID
--#2@CChecklist.GetAssignedChecklists GET_CHECKLIST_ASSIGN_HEADER_DETAILS: the checklists assigned to objects of a type, with their header ({0} object ids, {1} object type, {2} the caller's filter condition, " AND (...)" or empty)
SELECT A.* FROM (SELECT H.CHECKLIST_ASSIGN_ID, H.CHECKLIST_ID, M.CHECKLIST_HEADER, M.CHECKLIST_FOOTER, H.OBJECT_ID, H.OBJECT_TYPE, H.ASSIGN_TYPE, H.IS_ACTIVE, H.RECURRING_TYPE, H.ASSIGNED_ON FROM CHECKLIST_ASSIGNMENT_HDR H JOIN CHECKLIST_MASTER M ON M.CHECKLIST_ID = H.CHECKLIST_ID) A WHERE A.OBJECT_ID IN ({0}) AND A.OBJECT_TYPE = {1} {2} ORDER BY A.CHECKLIST_ASSIGN_ID
--#1@CChecklist.GetAssignedChecklists GET_CHECKLIST_ASSIGN_DETAILS_DETAILS: the items of the checklists assigned to objects of a type ({0} object ids, {1} object type, {2} the caller's filter condition, " AND (...)" or empty)
SELECT A.* FROM (SELECT H.CHECKLIST_ASSIGN_ID, H.OBJECT_ID, H.OBJECT_TYPE, D.* FROM CHECKLIST_ASSIGNMENT_HDR H JOIN CHECKLIST_ITEM_DETAILS D ON D.CHECKLIST_ID = H.CHECKLIST_ID) A WHERE A.OBJECT_ID IN ({0}) AND A.OBJECT_TYPE = {1} {2} ORDER BY A.CHECKLIST_ASSIGN_ID, A.ITEM_LEVEL, A.SL_NO
--#4@CChecklist.ValidateManageManualChecklistAssignment GET_ASSIGNED_CHECKLIST: the object a checklist assignment is on ({0} checklist assignment id)
SELECT H.CHECKLIST_ASSIGN_ID, H.CHECKLIST_ID, H.OBJECT_ID, H.OBJECT_TYPE, H.ASSIGN_TYPE FROM CHECKLIST_ASSIGNMENT_HDR H WHERE H.CHECKLIST_ASSIGN_ID = {0}
--#15@CChecklist.GetCheckListRules CHECKLIST_RULE_HEADER: the rules of a checklist ({0} checklist id, {1} the caller's filter condition, " AND (...)" or empty)
SELECT R.* FROM (SELECT H.RULE_ID, H.CHECKLIST_ID, H.RULE_NAME, H.RULE_TYPE, H.RULE_TEXT, H.OBJECT_TYPE, H.RECURRING_TYPE, H.VALIDATE_EVENT, H.RELATED_RULE_ID, H.LINKED_ACT_RULE_ID FROM CHECKLIST_RULE_HEADER H WHERE H.CHECKLIST_ID = {0}) R WHERE 1 = 1 {1} ORDER BY R.RULE_ID
--#16@CChecklist.GetCheckListRules CHECKLIST_RULE_DETAILS: the conditions of a checklist's rules with their property's name ({0} checklist id, {1} the caller's filter condition, " AND (...)" or empty, {2} the language's description column, which PROPERTY_MASTER does not keep)
SELECT R.* FROM (SELECT D.*, H.CHECKLIST_ID, P.DISPLAY_FIELD_NAME AS PROPERTY_NAME FROM CHECKLIST_RULE_DETAILS D JOIN CHECKLIST_RULE_HEADER H ON H.RULE_ID = D.RULE_ID LEFT JOIN PROPERTY_MASTER P ON P.PROPERTY_ID = D.PROPERTY_ID WHERE H.CHECKLIST_ID = {0}) R WHERE 1 = 1 {1} ORDER BY R.RULE_ID, R.SL_NO, R.RULE_DETAIL_ID
--#19@CChecklist.GetCheckListRules CHECKLIST_RULE_FILTER: the checklist items a checklist's rules are filtered to ({0} checklist id, {1} the caller's filter condition, " AND (...)" or empty)
SELECT R.* FROM (SELECT F.RULE_FILTER_ID, F.RULE_ID, F.CHECKLIST_ITEM_ID, F.INHERITED_FROM_ITEM_ID, I.ITEM_DESCRIPTION FROM CHECKLIST_RULE_FILTER F JOIN CHECKLIST_RULE_HEADER H ON H.RULE_ID = F.RULE_ID LEFT JOIN CHECKLIST_ITEM_DETAILS I ON I.CHECKLIST_ITEM_ID = F.CHECKLIST_ITEM_ID WHERE H.CHECKLIST_ID = {0}) R WHERE 1 = 1 {1} ORDER BY R.RULE_ID, R.CHECKLIST_ITEM_ID
--#7@CChecklist.ManageChecklistRuleFilter GET_CHECKLIST_RULE_BY_RULE_ID: a checklist rule ({0} rule id)
SELECT H.RULE_ID, H.CHECKLIST_ID, H.RULE_NAME, H.RULE_TYPE FROM CHECKLIST_RULE_HEADER H WHERE H.RULE_ID = {0}
--#3@CChecklist.ManageChecklistRuleFilter DELETE_CHECKLIST_RULE_FILTER: removes a rule's filter on a checklist item ({0} rule id, {1} checklist item id)
DELETE FROM CHECKLIST_RULE_FILTER WHERE RULE_ID = {0} AND CHECKLIST_ITEM_ID = {1}
--#4@CChecklist.ManageCheckListUserGroupLink CREATE_CHECK_LIST_GROUP_LINK: links a user group to a checklist item and, inherited from it, to the items under it ({0} checklist item id, {1} group code)
WITH RECURSIVE T AS (SELECT I.CHECKLIST_ITEM_ID FROM CHECKLIST_ITEM_DETAILS I WHERE I.CHECKLIST_ITEM_ID = {0} UNION SELECT C.CHECKLIST_ITEM_ID FROM CHECKLIST_ITEM_DETAILS C JOIN T ON C.PARENT_ITEM_ID = T.CHECKLIST_ITEM_ID AND C.CHECKLIST_ITEM_ID <> T.CHECKLIST_ITEM_ID)
INSERT INTO CHECKLIST_USER_GROUP_LINK (CHECKLIST_ITEM_ID, GROUP_CODE, INHERITED_FROM_ITEM_ID) SELECT T.CHECKLIST_ITEM_ID, {1}, {0} FROM T WHERE NOT EXISTS (SELECT 1 FROM CHECKLIST_USER_GROUP_LINK L WHERE L.CHECKLIST_ITEM_ID = T.CHECKLIST_ITEM_ID AND L.GROUP_CODE = {1})
--#12@CChecklist.GetCheckListDetails CHECKLIST_LINKED_GROUPS: the user groups linked to a checklist's items ({0} checklist id)
SELECT L.CHECKLIST_ITEM_ID, L.GROUP_CODE, L.INHERITED_FROM_ITEM_ID, G.GROUP_NAME FROM CHECKLIST_USER_GROUP_LINK L JOIN CHECKLIST_ITEM_DETAILS I ON I.CHECKLIST_ITEM_ID = L.CHECKLIST_ITEM_ID LEFT JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = L.GROUP_CODE WHERE I.CHECKLIST_ID = {0} ORDER BY L.CHECKLIST_ITEM_ID, L.GROUP_CODE
--#13@CChecklist.GetCheckListDetails CHECKLIST_LINKED_GROUPS: the user groups linked to the given checklist items ({0} checklist item ids, comma-separated)
SELECT L.CHECKLIST_ITEM_ID, L.GROUP_CODE, L.INHERITED_FROM_ITEM_ID, G.GROUP_NAME FROM CHECKLIST_USER_GROUP_LINK L LEFT JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = L.GROUP_CODE WHERE L.CHECKLIST_ITEM_ID IN ({0}) ORDER BY L.CHECKLIST_ITEM_ID, L.GROUP_CODE
--#46@CChecklist.GetTriggeredCheckLists the state of a triggered checklist ({0} checklist trigger id)
SELECT T.* FROM (SELECT H.CHECKLIST_TRIGGER_ID, H.OBJECT_ID AS TRIGGER_OBJECT_ID, H.OBJECT_TYPE, H.CHECKLIST_STATUS, H.TRIGGERED_USER_ID, H.VALIDATE_EVENT FROM CHECKLIST_TRIGGER_HDR H WHERE H.CHECKLIST_TRIGGER_ID = {0}) T
--#5@CChecklist.ValidateCheckList UpdateTriggeredChecklistHeader: sets a triggered checklist's header fields ({0} SET list, {1} checklist trigger id)
UPDATE CHECKLIST_TRIGGER_HDR SET {0} WHERE CHECKLIST_TRIGGER_ID = {1}
--#6@CChecklist.ValidateCheckList UpdateTriggeredChecklistItems: sets a check point of a triggered checklist ({0} SET list, {1} checklist trigger id, {2} checklist item id)
UPDATE CHECKLIST_TRIGGER_DTL SET {0} WHERE CHECKLIST_TRIGGER_ID = {1} AND CHECKLIST_ITEM_ID = {2}
--#47@CChecklist.GetTriggeredCheckLists TRIGGER_HEADER: the checklists triggered on objects, with whether each is pending with the user ({0} object ids, {1} object type, {2} user id, {3} the caller's filter condition, " AND (...)" or empty)
SELECT C.* FROM (SELECT H.CHECKLIST_TRIGGER_ID, H.CHECKLIST_ID, M.CHECKLIST_HEADER, M.CHECKLIST_FOOTER, H.OBJECT_ID, H.OBJECT_TYPE, H.OBJECT_REV_NO, H.CHECKLIST_STATUS, H.CHECKLIST_REMARKS,
H.TRIGGERED_USER_ID, H.TRIGGERED_ON, H.LAST_EDITED_USER_ID, H.LAST_EDITED_ON, H.CLOSED_USER_ID, H.CLOSED_ON, H.VALIDATE_EVENT,
CASE WHEN EXISTS (SELECT 1 FROM CHECKLIST_TRIGGER_USERS U WHERE U.CHECKLIST_TRIGGER_ID = H.CHECKLIST_TRIGGER_ID AND U.TRIGGERED_USER_ID = {2} AND U.USER_TRIGGER_STATUS = 0) THEN 1 ELSE 0 END AS IS_PENDING_WITH_USER
FROM CHECKLIST_TRIGGER_HDR H JOIN CHECKLIST_MASTER M ON M.CHECKLIST_ID = H.CHECKLIST_ID WHERE H.OBJECT_ID IN ({0}) AND H.OBJECT_TYPE = {1}) C WHERE 1 = 1 {3} ORDER BY C.CHECKLIST_TRIGGER_ID
--#48@CChecklist.GetTriggeredCheckLists TRIGGER_DETAILS: the check points of the checklists triggered on objects, with whether each is pending with the user ({0} object ids, {1} object type, {2} the caller's filter condition, " AND (...)" or empty, {3} user id, {4} login name)
SELECT C.* FROM (SELECT D.CHECKLIST_TRIGGER_ID, D.CHECKLIST_ITEM_ID, I.PARENT_ITEM_ID, I.ITEM_LEVEL, I.SL_NO, I.ITEM_TYPE, I.ITEM_DESCRIPTION, D.ITEM_STATUS, D.CHECK_RESULT, D.ITEM_REMARKS,
H.OBJECT_ID, H.OBJECT_TYPE, H.CHECKLIST_STATUS,
CASE WHEN EXISTS (SELECT 1 FROM CHECKLIST_TRIGGER_USERS U WHERE U.CHECKLIST_TRIGGER_ID = H.CHECKLIST_TRIGGER_ID AND U.TRIGGERED_USER_ID = {3} AND U.USER_TRIGGER_STATUS = 0) THEN 1 ELSE 0 END AS IS_PENDING_WITH_USER
FROM CHECKLIST_TRIGGER_DTL D JOIN CHECKLIST_TRIGGER_HDR H ON H.CHECKLIST_TRIGGER_ID = D.CHECKLIST_TRIGGER_ID LEFT JOIN CHECKLIST_ITEM_DETAILS I ON I.CHECKLIST_ITEM_ID = D.CHECKLIST_ITEM_ID
WHERE H.OBJECT_ID IN ({0}) AND H.OBJECT_TYPE = {1}) C WHERE 1 = 1 {2} ORDER BY C.CHECKLIST_TRIGGER_ID, C.ITEM_LEVEL, C.SL_NO
--#80@CChecklist.GetTriggeredCheckLists CHECKLIST_ATTACHMENT_DETAILS: the files attached to the check points of the checklists triggered on objects ({0} object ids, {1} object type)
SELECT A.TRIGGER_ATTACHMENTS_ID, A.CHECKLIST_TRIGGER_ID, A.CHECKLIST_ITEM_ID, A.FILE_ID, A.ATTACHED_BY, A.ATTACHED_ON FROM CHECKLIST_TRIGGER_ATTACHMENTS A
JOIN CHECKLIST_TRIGGER_HDR H ON H.CHECKLIST_TRIGGER_ID = A.CHECKLIST_TRIGGER_ID WHERE H.OBJECT_ID IN ({0}) AND H.OBJECT_TYPE = {1} ORDER BY A.CHECKLIST_TRIGGER_ID, A.TRIGGER_ATTACHMENTS_ID
--#3@CChecklistManager CHECKLIST_GET_AUTO_CLOSE: the open checklists triggered on an object that are pending with the user and were triggered by the time of the validating event ({0} object id, {1} object type, {2} user id, {3} the event's time, empty for any)
SELECT H.CHECKLIST_TRIGGER_ID FROM CHECKLIST_TRIGGER_HDR H WHERE H.OBJECT_ID = {0} AND H.OBJECT_TYPE = {1} AND H.CHECKLIST_STATUS = 0
AND EXISTS (SELECT 1 FROM CHECKLIST_TRIGGER_USERS U WHERE U.CHECKLIST_TRIGGER_ID = H.CHECKLIST_TRIGGER_ID AND U.TRIGGERED_USER_ID = {2} AND U.USER_TRIGGER_STATUS = 0)
AND (CAST({3} AS varchar) = '' OR H.TRIGGERED_ON IS NULL OR H.TRIGGERED_ON <= CAST(NULLIF(CAST({3} AS varchar), '') AS timestamp)) ORDER BY H.CHECKLIST_TRIGGER_ID
--#2@CChecklist.UpdateChecklist ChecklistItemMaxSlNo: the last position taken by an item and the items under it ({0} parent checklist item id)
SELECT MAX(D.SL_NO) AS MAX_SL_NO FROM CHECKLIST_ITEM_DETAILS D JOIN CHECKLIST_ITEM_DETAILS P ON P.CHECKLIST_ITEM_ID = {0} AND D.CHECKLIST_ID = P.CHECKLIST_ID
WHERE D.CHECKLIST_ITEM_ID = P.CHECKLIST_ITEM_ID OR D.ITEM_LEVEL_CODE_INT LIKE P.ITEM_LEVEL_CODE_INT || '.%'
--#1@CChecklist.UpdateChecklist ChecklistItemMaxLevel: the last position taken in a checklist ({0} checklist id)
SELECT MAX(D.SL_NO) AS MAX_SL_NO FROM CHECKLIST_ITEM_DETAILS D WHERE D.CHECKLIST_ID = {0}
--#8@CChecklist.UpdateChecklist UpdateChecklist (RemoveChecklistConstraintItems): the rule filters that constrain rules to the removed item {0}
DELETE FROM CHECKLIST_RULE_FILTER WHERE CHECKLIST_ITEM_ID = {0}
--#10@CChecklist.UpdateChecklist UpdateChecklist (RemoveChecklistItemGroups): the user groups linked to the removed item {0}, and those the items under it inherit from it
DELETE FROM CHECKLIST_USER_GROUP_LINK WHERE CHECKLIST_ITEM_ID = {0} OR INHERITED_FROM_ITEM_ID = {0}
--#11@CChecklist.UpdateChecklist UpdateChecklist (RemoveChecklistItemLinks): the rule filters the items under the removed item {0} inherit from it
DELETE FROM CHECKLIST_RULE_FILTER WHERE INHERITED_FROM_ITEM_ID = {0}
--#9@CChecklist.UpdateChecklist UpdateChecklist (RemoveChecklistItem): the removed item {0}
DELETE FROM CHECKLIST_ITEM_DETAILS WHERE CHECKLIST_ITEM_ID = {0}
--#12@CChecklist.UpdateChecklist UpdateChecklist (RemoveItemSlNos): the items of checklist {0} after the removed item's position {1} move up one
UPDATE CHECKLIST_ITEM_DETAILS SET SL_NO = SL_NO - 1 WHERE CHECKLIST_ID = {0} AND SL_NO > {1}
--#15@CChecklist.UpdateChecklist UpdateSlNos: moves the items of a checklist from a position on one down, to make room for a new item there ({0} checklist id, {1} position)
UPDATE CHECKLIST_ITEM_DETAILS SET SL_NO = SL_NO + 1 WHERE CHECKLIST_ID = {0} AND SL_NO >= {1}
--#6@CChecklist.UpdateChecklist GetChecklistItemUserGroups: the user groups linked to a checklist item ({0} checklist item id)
SELECT L.CHECKLIST_ITEM_ID, L.GROUP_CODE, L.INHERITED_FROM_ITEM_ID FROM CHECKLIST_USER_GROUP_LINK L WHERE L.CHECKLIST_ITEM_ID = {0}
--#3@CChecklist.TriggerChecklist CHECKLIST_RECORDS: the rules of the checklists actively assigned to an object, with the assignment they trigger through and the checklist's recurrence ({0} object id, {1} object type)
SELECT R.RULE_ID, R.CHECKLIST_ID, R.OBJECT_TYPE, R.VALIDATE_EVENT, R.RULE_TEXT, A.CHECKLIST_ASSIGN_ID, COALESCE(A.RECURRING_TYPE, M.RECURRING_TYPE) AS RECURRING_TYPE
FROM CHECKLIST_RULE_HEADER R INNER JOIN CHECKLIST_ASSIGNMENT_HDR A ON A.CHECKLIST_ID = R.CHECKLIST_ID INNER JOIN CHECKLIST_MASTER M ON M.CHECKLIST_ID = R.CHECKLIST_ID
WHERE A.OBJECT_ID = {0} AND A.OBJECT_TYPE = {1} AND A.IS_ACTIVE = 1
--#3@CChecklist.ManageAutoChecklistAssignment CHECKLIST_AUTO_ASGN_LIB_IDOC: the document rules of the checklists that may be assigned to a document, on its genealogy node or on none ({0} document id; a new assignment takes the rule's RECURRING_TYPE)
SELECT R.CHECKLIST_ID, R.RULE_ID, R.RULE_TEXT, R.RECURRING_TYPE FROM CHECKLIST_RULE_HEADER R
WHERE R.OBJECT_TYPE = 0 AND EXISTS (SELECT 1 FROM DOC_INFO D WHERE D.IDOC_ID = {0} AND (R.GENO_KEY IS NULL OR R.GENO_KEY = D.GENO_KEY))
--#9@CChecklist.ManageAutoChecklistAssignment CHK_LST_AUTO_ASGN_LIB: the fallback when an object has no rules of its own (#3@CChecklist.ManageAutoChecklistAssignment, its node's or none): the library's rules of object type {0} that no genealogy node restricts (a new assignment takes the rule's RECURRING_TYPE)
SELECT R.CHECKLIST_ID, R.RULE_ID, R.RULE_TEXT, R.RECURRING_TYPE FROM CHECKLIST_RULE_HEADER R WHERE R.OBJECT_TYPE = {0} AND R.GENO_KEY IS NULL
--#8@CChecklist.ManageAutoChecklistAssignment CHK_LST_AUTO_ASGN: the checklist assignments of an object that are not inactive ({0} object id, {1} object type, {2} the inactive state)
SELECT A.CHECKLIST_ASSIGN_ID, A.CHECKLIST_ID, A.OBJECT_ID, A.OBJECT_TYPE FROM CHECKLIST_ASSIGNMENT_HDR A WHERE A.OBJECT_ID = {0} AND A.OBJECT_TYPE = {1} AND A.IS_ACTIVE <> {2}
--#1@CChecklist.ValidateCheckList GetCheckListCriteria CHECKLIST_CRITERIA: the properties a checklist rule's conditions can name, standard (PROPERTY_TYPE 1, PROPERTY_MASTER) and the custom characteristics of each object type (2), as GetCheckListRules and GenerateRuleText read them ({0} the caller's filter condition, " AND (...)" or empty; {1} the display name column of the user's language; {2} the description column, which neither table keeps)
SELECT R.* FROM (SELECT PM.PROPERTY_ID, 1 AS PROPERTY_TYPE, COALESCE(PM.OBJECT_TYPE, PM.OBJECT_TYPE_ID) AS OBJECT_TYPE, PM.FIELD_NAME AS PROPERTY_NAME, PM.{1} AS DISPLAY_FIELD_NAME, PM.DATA_TYPE, CAST(NULL AS integer) AS LOV_TYPE FROM PROPERTY_MASTER PM
    UNION ALL SELECT DISTINCT CH.CHAR_ID, 2, L.OBJ_TYPE, CH.FIELD_NAME, CH.CHAR_NAME, CH.DATA_TYPE, CH.LOV_TYPE
    FROM CUSTOM_CHAR_MSTR CH JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = CH.CHAR_ID AND CC.IS_OBSOLETE = 0 JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID) R
WHERE 1 = 1 {0} ORDER BY R.PROPERTY_TYPE, R.PROPERTY_ID
--#2@CChecklist.ValidateCheckList GetCheckListCriteriaLOV CHECKLIST_CRITERIA_LOV: the list values of the custom characteristics a checklist rule's conditions can name ({0} the caller's filter condition on the criteria's columns, " AND (...)" or empty)
SELECT R.* FROM (SELECT DISTINCT LM.CHAR_ID AS PROPERTY_ID, 2 AS PROPERTY_TYPE, L.OBJ_TYPE AS OBJECT_TYPE, LM.LOV_ID, LM.LOV_VALUE, LM.LOV_DESCRIPTION
    FROM CUSTOM_LOV_MSTR LM JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = LM.CHAR_ID AND CC.IS_OBSOLETE = 0 JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID) R
WHERE 1 = 1 {0} ORDER BY R.PROPERTY_ID, R.LOV_ID
--#4@CChecklist.ManageAutoChecklistAssignment CHECKLIST_AUTO_ASGN_LIB_IDOC_ON_RULE: the document when it meets a checklist's rule ({0}: " AND DOC_INFO.IDOC_ID = <id> AND (<rule text>) ", the rule text naming DOC_INFO and CUSTOM_OBJECT_CHAR_DETAILS columns)
SELECT DOC_INFO.IDOC_ID FROM DOC_INFO LEFT JOIN CUSTOM_OBJECT_CHAR_DETAILS ON CUSTOM_OBJECT_CHAR_DETAILS.OBJECT_TYPE = 0 AND CUSTOM_OBJECT_CHAR_DETAILS.OBJECT_ID = DOC_INFO.IDOC_ID WHERE 1 = 1 {0}
--#5@CChecklist.ManageAutoChecklistAssignment CHECKLIST_AUTO_ASGN_LIB_TASK: the task rules of the checklists that may be assigned to a task, on its genealogy node or on none, as #3@CChecklist.ManageAutoChecklistAssignment gives a document's ({0} TASK_ID; a new assignment takes the rule's RECURRING_TYPE)
SELECT R.CHECKLIST_ID, R.RULE_ID, R.RULE_TEXT, R.RECURRING_TYPE FROM CHECKLIST_RULE_HEADER R
WHERE R.OBJECT_TYPE = 1 AND EXISTS (SELECT 1 FROM WBS_DETAILS W WHERE W.TASK_ID = {0} AND (R.GENO_KEY IS NULL OR R.GENO_KEY = W.GENO_KEY))
--#6@CChecklist.ManageAutoChecklistAssignment CHECKLIST_AUTO_ASGN_LIB_TASK_ON_RULE: the task when it meets a checklist's rule, as #4@CChecklist.ManageAutoChecklistAssignment the document ({0}: " AND WD.TASK_ID = <id> AND (<rule text>) ", the rule text naming WD (WBS_DETAILS) and CUSTOM_OBJECT_CHAR_DETAILS columns; a task's custom values are kept as object type 1, as CWorkBreakdownStructure.CreateTask saves them)
SELECT WD.TASK_ID FROM WBS_DETAILS WD LEFT JOIN CUSTOM_OBJECT_CHAR_DETAILS ON CUSTOM_OBJECT_CHAR_DETAILS.OBJECT_TYPE = 1 AND CUSTOM_OBJECT_CHAR_DETAILS.OBJECT_ID = WD.TASK_ID WHERE 1 = 1 {0}
--#14@CChecklist.ManageAutoChecklistAssignment MODIFY_ASSIGN_RECORD: an assignment of the checklist whose rule the object meets is active again, assigned now ({0} checklist assignment id)
UPDATE CHECKLIST_ASSIGNMENT_HDR SET IS_ACTIVE = 1, ASSIGNED_ON = getdate() WHERE CHECKLIST_ASSIGN_ID = {0}
--#7@CChecklist.ManageAutoChecklistAssignment CHECKLIST_AUTO_ASSGN_LIB_TASK_MOD_CHK_LST_ID: a sub-task's document that already holds the checklist whose rule the task meets keeps its assignment, as the row the same path inserts for a document without one: active, assigned now, inherited (ASSIGN_TYPE 2) from the sub-task (INHERITED_OBJECT_TYPE 1, a task) ({0} checklist assignment id, {1} the sub-task's TASK_ID)
UPDATE CHECKLIST_ASSIGNMENT_HDR SET IS_ACTIVE = 1, ASSIGN_TYPE = 2, ASSIGNED_ON = getdate(), INHERITED_OBJECT_ID = {1}, INHERITED_OBJECT_TYPE = 1 WHERE CHECKLIST_ASSIGN_ID = {0}
--#4@CChecklist.UpdateCheckListRule UpdateCheckListRule (CHECKLIST_RULE_MANAGE_UPDATE_RULE_HEADER): sets a rule's header fields ({0} SET list, {1} rule id)
UPDATE CHECKLIST_RULE_HEADER SET {0} WHERE RULE_ID = {1}
--#1@CChecklist.UpdateCheckListRule UpdateCheckListRule (CHECKLIST_RULE_MANAGE_UPDATE_RULE_DETAILS_FOR_DELETE): removes a rule condition ({0} rule detail id)
DELETE FROM CHECKLIST_RULE_DETAILS WHERE RULE_DETAIL_ID = {0}
--#3@CChecklist.UpdateCheckListRule UpdateCheckListRule (CHECKLIST_RULE_MANAGE_UPDATE_RULE_DETAILS_SL_NO_FOR_DELETE): closes the gap a removed condition leaves in its rule's serial numbers ({0} rule id, {1} the removed SL_NO)
UPDATE CHECKLIST_RULE_DETAILS SET SL_NO = SL_NO - 1 WHERE RULE_ID = {0} AND SL_NO > {1}
--#2@CChecklist.UpdateCheckListRule UpdateCheckListRule (CHECKLIST_RULE_MANAGE_UPDATE_RULE_DETAILS_FOR_MODIFY): sets a rule condition's fields ({0} SET list, {1} rule detail id)
UPDATE CHECKLIST_RULE_DETAILS SET {0} WHERE RULE_DETAIL_ID = {1}
--#14@CChecklist.UpdateChecklist UpdateChecklist (UpdateChecklistItemDetails): sets an item's fields ({0} SET list of code, description and remarks, {1} checklist item id)
UPDATE CHECKLIST_ITEM_DETAILS SET {0} WHERE CHECKLIST_ITEM_ID = {1}
--#5@CChecklist.UpdateChecklist UpdateChecklist (GetChecklistItemDetails): a checklist item, whose SL_NO and ITEM_DESCRIPTION the caller reads ({0} checklist item id)
SELECT * FROM CHECKLIST_ITEM_DETAILS WHERE CHECKLIST_ITEM_ID = {0}
--#11@CChecklist.GetCheckListDetails GetCheckListDetails CHECKLIST_ITEM_DETAILS: the given items of a checklist, in their order ({0} checklist item ids, comma-separated)
SELECT D.* FROM CHECKLIST_ITEM_DETAILS D WHERE D.CHECKLIST_ITEM_ID IN ({0}) ORDER BY D.ITEM_LEVEL, D.SL_NO
--#1@CChecklist.AddChecklistTriggerAttachment RemoveChecklistTriggerAttachment (GET_TRIGGER_ATTACHMNT): the files of the checklist trigger attachments {0} (a comma list of TRIGGER_ATTACHMENTS_ID), read before they go
SELECT TRIGGER_ATTACHMENTS_ID, CHECKLIST_TRIGGER_ID, CHECKLIST_ITEM_ID, FILE_ID FROM CHECKLIST_TRIGGER_ATTACHMENTS WHERE TRIGGER_ATTACHMENTS_ID IN ({0})
--#2@CChecklist.AddChecklistTriggerAttachment RemoveChecklistTriggerAttachment (REMOVE_CHECKLIST_TRIGGER_ATTACHMENTS): checklist trigger attachment {0} goes
DELETE FROM CHECKLIST_TRIGGER_ATTACHMENTS WHERE TRIGGER_ATTACHMENTS_ID = {0}
--#3@CChecklist.BulkImportChecklist GET_CHECKLIST_TRIGGER_ID (CloseChecklistTriggerUser): the checklists triggered on object {0} of type {1}
SELECT H.CHECKLIST_TRIGGER_ID FROM CHECKLIST_TRIGGER_HDR H WHERE H.OBJECT_ID = {0} AND H.OBJECT_TYPE = {1} ORDER BY H.CHECKLIST_TRIGGER_ID
--#2@CChecklist.BulkImportChecklist CLOSE_CHECKLIST_TRIGGER_STATUS (CloseChecklistTriggerUser): checklist trigger {0} is no longer pending with user {1} (USER_TRIGGER_STATUS 0 is pending)
UPDATE CHECKLIST_TRIGGER_USERS SET USER_TRIGGER_STATUS = 1 WHERE CHECKLIST_TRIGGER_ID = {0} AND TRIGGERED_USER_ID = {1}
--#10@CChecklist.ManageManualChecklistAssignment ManageManualChecklistAssignment Delete (ManualChklstTsk): the users' tasks made from the checklist of assignment {0}, the users its triggered runs wait on
DELETE FROM CHECKLIST_TRIGGER_USERS WHERE CHECKLIST_TRIGGER_ID IN (SELECT CHECKLIST_TRIGGER_ID FROM CHECKLIST_TRIGGER_HDR WHERE CHECKLIST_ASSIGN_ID = {0})
--#9@CChecklist.ManageManualChecklistAssignment ManageManualChecklistAssignment Delete (ManualChklstItemTsk): the items of assignment {0}, the check points added to it by hand
DELETE FROM CHECKLIST_ASSIGNMENT_DTL WHERE CHECKLIST_ASSIGN_ID = {0}
--#2@CChecklist.ManageManualChecklistAssignment ManageManualChecklistAssignment (ChecklistAssignUpdate): sets an assignment's fields, deactivated by a delete of a triggered one or active again by a save ({0} SET list, {1} checklist assignment id)
UPDATE CHECKLIST_ASSIGNMENT_HDR SET {0} WHERE CHECKLIST_ASSIGN_ID = {1}
--#4@CChecklist.ManageManualChecklistAssignment ManageManualChecklistAssignment Delete (ChecklistTriggerHdrD): the triggered runs of assignment {0}
DELETE FROM CHECKLIST_TRIGGER_HDR WHERE CHECKLIST_ASSIGN_ID = {0}
--#3@CChecklist.ManageManualChecklistAssignment ManageManualChecklistAssignment Delete (ChecklistTriggerDtlD): the items of the runs #4 removed (run after it: the item rows no run holds any more; {0} checklist assignment id)
DELETE FROM CHECKLIST_TRIGGER_DTL D WHERE {0} > 0 AND NOT EXISTS (SELECT 1 FROM CHECKLIST_TRIGGER_HDR H WHERE H.CHECKLIST_TRIGGER_ID = D.CHECKLIST_TRIGGER_ID)
--#1@CChecklist.ManageManualChecklistAssignment ManageManualChecklistAssignment Delete (ChecklistAssignD): assignment {0}, never triggered
DELETE FROM CHECKLIST_ASSIGNMENT_HDR WHERE CHECKLIST_ASSIGN_ID = {0}
--#5@CChecklist.ManageManualChecklistAssignment ManageManualChecklistAssignment Delete (FetchChecklistAssignment): the checklist and object of an assignment ({0} checklist assignment id)
SELECT H.CHECKLIST_ASSIGN_ID, H.CHECKLIST_ID, H.OBJECT_ID, H.OBJECT_TYPE FROM CHECKLIST_ASSIGNMENT_HDR H WHERE H.CHECKLIST_ASSIGN_ID = {0}
--#14@CChecklist.TriggerChecklist TriggerChecklist WF_ITEMS_CREATE_ON_IDOC: the open routings of the document's running workflows when the document meets the rule ({0} document id, {1} " AND ( <rule text> )", the rule text naming DOC_INFO and CUSTOM_OBJECT_CHAR_DETAILS columns, joined as #4@CChecklist.ManageAutoChecklistAssignment joins them)
SELECT S.ROUTING_ID FROM DOC_INFO JOIN WF_RUN R ON R.OBJECT_ID = DOC_INFO.IDOC_ID AND R.OBJECT_TYPE = 'DOC' AND R.STATUS = 0 JOIN WF_RUN_STAGE_STATUS S ON S.RUN_ID = R.RUN_ID AND S.STATUS = 0
LEFT JOIN CUSTOM_OBJECT_CHAR_DETAILS ON CUSTOM_OBJECT_CHAR_DETAILS.OBJECT_TYPE = 0 AND CUSTOM_OBJECT_CHAR_DETAILS.OBJECT_ID = DOC_INFO.IDOC_ID
WHERE DOC_INFO.IDOC_ID = {0} {1}
--#13@CChecklist.TriggerChecklist TriggerChecklist GET_TRIGGER_USER: the users a routing is sent to, whom the checklist triggered on it waits on ({0} routing id)
SELECT DISTINCT S.ROUTING_ID AS TRIGGER_OBJECT_ID, U.USER_ID FROM WF_RUN_STAGES S JOIN USER_MSTR U ON U.LOGIN_NAME = S.LOGIN_NAME WHERE S.ROUTING_ID = {0}
--#5@CChecklist.TriggerChecklist TriggerChecklist CHECK_TRIGGERED: the routings an assignment's checklist was already triggered on for an event ({0} checklist assignment id, {1} validating event)
SELECT DISTINCT H.TRIGGER_OBJECT_ID FROM CHECKLIST_TRIGGER_HDR H WHERE H.CHECKLIST_ASSIGN_ID = {0} AND H.VALIDATE_EVENT = {1}
--#2@CChecklist.TriggerChecklist TriggerChecklist CHECK_DTL_LIST_ITEM: the checklist items a rule is filtered to, which its trigger takes ({0} rule id, {1} checklist assignment id)
SELECT I.CHECKLIST_ITEM_ID, I.PARENT_ITEM_ID, CAST(NULL AS varchar) AS MANUAL_ITEM_DESCRIPTION FROM CHECKLIST_RULE_FILTER F JOIN CHECKLIST_ITEM_DETAILS I ON I.CHECKLIST_ITEM_ID = F.CHECKLIST_ITEM_ID
WHERE F.RULE_ID = {0} AND {1} > 0 ORDER BY I.ITEM_LEVEL, I.SL_NO
--#11@CChecklist.TriggerChecklist TriggerChecklist GET_DIS_NON_CHECK_LST_ITEM: a rule filtered to no item triggers the checklist's items and the check points added by hand to the assignment ({0} checklist assignment id, {1} checklist id)
SELECT I.CHECKLIST_ITEM_ID, I.PARENT_ITEM_ID, CAST(NULL AS varchar) AS MANUAL_ITEM_DESCRIPTION FROM CHECKLIST_ITEM_DETAILS I WHERE I.CHECKLIST_ID = {1}
UNION SELECT D.CHECKLIST_ITEM_ID, D.PARENT_ITEM_ID, D.MANUAL_ITEM_DESCRIPTION FROM CHECKLIST_ASSIGNMENT_DTL D WHERE D.CHECKLIST_ASSIGN_ID = {0} AND D.IS_MANUAL = 1
--#12@CChecklist.TriggerChecklist TriggerChecklist GET_MNUAL_LIST_ITEM: the check points added by hand to an assignment, which a filtered rule's trigger takes too ({0} checklist assignment id)
SELECT D.CHECKLIST_ITEM_ID, D.PARENT_ITEM_ID, D.MANUAL_ITEM_DESCRIPTION FROM CHECKLIST_ASSIGNMENT_DTL D WHERE D.CHECKLIST_ASSIGN_ID = {0} AND D.IS_MANUAL = 1
--#10@CChecklist.ManageAutoChecklistAssignment ManageAutoChecklistAssignment DELETE_CHECKLIST_C_TYPE_TRACK: an assignment whose rule the object no longer meets loses its triggered runs ({0} checklist assignment id)
DELETE FROM CHECKLIST_TRIGGER_HDR WHERE CHECKLIST_ASSIGN_ID = {0}
--#11@CChecklist.ManageAutoChecklistAssignment ManageAutoChecklistAssignment DELETE_CHECKLIST_D_TYPE_TRACK: and the items of the runs #10 removed (run after it: the item rows no run holds any more; {0} checklist assignment id)
DELETE FROM CHECKLIST_TRIGGER_DTL D WHERE {0} > 0 AND NOT EXISTS (SELECT 1 FROM CHECKLIST_TRIGGER_HDR H WHERE H.CHECKLIST_TRIGGER_ID = D.CHECKLIST_TRIGGER_ID)
--#13@CChecklist.ManageAutoChecklistAssignment ManageAutoChecklistAssignment MARK_CHECKLIST_AS_DELETE: the assignment is made inactive ({0} SET list, {1} checklist assignment id)
UPDATE CHECKLIST_ASSIGNMENT_HDR SET {0} WHERE CHECKLIST_ASSIGN_ID = {1}
--#8@CChecklist.ManageManualChecklistAssignment ManageManualChecklistAssignment (InheritChecklistAssignUpdate): a user of a task who already holds the checklist keeps his assignment, passed on from the task as the row the same save inserts for a user without one: active, inherited (ASSIGN_TYPE 2) from the task (INHERITED_OBJECT_TYPE 1) ({0} checklist assignment id, {1} TASK_ID)
UPDATE CHECKLIST_ASSIGNMENT_HDR SET IS_ACTIVE = 1, ASSIGN_TYPE = 2, INHERITED_OBJECT_ID = {1}, INHERITED_OBJECT_TYPE = 1 WHERE CHECKLIST_ASSIGN_ID = {0}
--#6@CChecklist.ManageManualChecklistAssignment ManageManualChecklistAssignment FetchTaskHierarchy: the task whose checklists changed and the tasks under it, each triggered again ({0} the calling user's id, {1} TASK_ID, {2} the task base type; OBJECT_ID is read)
WITH RECURSIVE T AS (SELECT D.TASK_ID FROM WBS_DETAILS D WHERE D.TASK_ID = {1} UNION SELECT C.TASK_ID FROM WBS_DETAILS C JOIN T ON C.PARENT_ID = T.TASK_ID AND C.TASK_ID <> T.TASK_ID)
SELECT T.TASK_ID AS OBJECT_ID FROM T WHERE {0} > 0 AND {2} >= 0
--#7@CChecklist.ManageManualChecklistAssignment ManageManualChecklistAssignment FetchUserHierarchy: the user whose checklists changed, triggered again (no table holds users under a user) ({0} the calling user's id, {1} the user id, {2} the user base type; OBJECT_ID is read)
SELECT U.USER_ID AS OBJECT_ID FROM USER_MSTR U WHERE U.USER_ID = {1} AND {0} > 0 AND {2} >= 0
--#76@CChecklist.GetTriggredItemStatus GetTriggredItemStatus TRIGGRED_ITEM_STATUS: the status of the items of the triggered checklists ({0} checklist trigger ids, comma-separated; {1} " AND <checklist item ids, comma-separated>" as the caller splices them, narrowing to those items, or empty)
SELECT D.CHECKLIST_TRIGGER_ID, D.CHECKLIST_ITEM_ID, I.PARENT_ITEM_ID, I.ITEM_DESCRIPTION, D.ITEM_STATUS, D.CHECK_RESULT, D.ITEM_REMARKS FROM CHECKLIST_TRIGGER_DTL D LEFT JOIN CHECKLIST_ITEM_DETAILS I ON I.CHECKLIST_ITEM_ID = D.CHECKLIST_ITEM_ID
WHERE D.CHECKLIST_TRIGGER_ID IN ({0}) AND ('{1}' = '' OR D.CHECKLIST_ITEM_ID::text = ANY (string_to_array(replace('{1}', ' AND ', ''), ','))) ORDER BY D.CHECKLIST_TRIGGER_ID, I.ITEM_LEVEL, I.SL_NO
