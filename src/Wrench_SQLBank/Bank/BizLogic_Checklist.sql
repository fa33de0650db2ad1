--#101 RemoveChecklist (CheckChecklistInUse): the objects checklist {0} is in use on: its assignments (documents, tasks, users), its triggered runs and the tasks that name it; any row refuses the removal
SELECT A.CHECKLIST_ID FROM CHECKLIST_ASSIGNMENT_HDR A WHERE A.CHECKLIST_ID = {0} UNION ALL SELECT T.CHECKLIST_ID FROM CHECKLIST_TRIGGER_HDR T WHERE T.CHECKLIST_ID = {0} UNION ALL SELECT W.CHECKLIST_ID FROM WBS_DETAILS W WHERE W.CHECKLIST_ID = {0}
--#102 RemoveChecklist (DeleteChecklistItemDetails): the rule filters on the items of checklist {0} and on its rules
DELETE FROM CHECKLIST_RULE_FILTER WHERE CHECKLIST_ITEM_ID IN (SELECT CHECKLIST_ITEM_ID FROM CHECKLIST_ITEM_DETAILS WHERE CHECKLIST_ID = {0}) OR RULE_ID IN (SELECT RULE_ID FROM CHECKLIST_RULE_HEADER WHERE CHECKLIST_ID = {0})
--#103 RemoveChecklist (DeleteChecklistItemLink): the user groups linked to the items of checklist {0}
DELETE FROM CHECKLIST_USER_GROUP_LINK WHERE CHECKLIST_ITEM_ID IN (SELECT CHECKLIST_ITEM_ID FROM CHECKLIST_ITEM_DETAILS WHERE CHECKLIST_ID = {0})
--#104 RemoveChecklist (DeleteChecklistItem): the items of checklist {0}, its root item among them
DELETE FROM CHECKLIST_ITEM_DETAILS WHERE CHECKLIST_ID = {0}
--#105 RemoveChecklist (DeleteChecklistDependentItems): the items under the items of checklist {0} are its items, removed by #104; no further table holds items ({0} CHECKLIST_ID): removes nothing
SELECT {0}::integer AS CHECKLIST_ID WHERE false
--#106 RemoveChecklist (DeleteChecklistHistory): the triggered runs of checklist {0} (which #101 leaves none of)
DELETE FROM CHECKLIST_TRIGGER_HDR WHERE CHECKLIST_ID = {0}
--#107 RemoveChecklist (DeleteChecklistActionMail): the persons the rules of checklist {0} name
DELETE FROM CHECKLIST_RULE_DETAILS_PERSON WHERE RULE_ID IN (SELECT RULE_ID FROM CHECKLIST_RULE_HEADER WHERE CHECKLIST_ID = {0})
--#108 RemoveChecklist (DeleteChecklistActionTask): no table holds a checklist's task actions ({0} CHECKLIST_ID): removes nothing
SELECT {0}::integer AS CHECKLIST_ID WHERE false
--#109 RemoveChecklist (DeleteChecklistActionBilling): no table holds a checklist's billing actions ({0} CHECKLIST_ID): removes nothing
SELECT {0}::integer AS CHECKLIST_ID WHERE false
--#110 RemoveChecklist (DeleteChecklistActionRevenueRecognition): no table holds a checklist's revenue actions ({0} CHECKLIST_ID): removes nothing
SELECT {0}::integer AS CHECKLIST_ID WHERE false
--#111 RemoveChecklist (DeleteChecklistActionInvoiceRule): the conditions of the rules of checklist {0}
DELETE FROM CHECKLIST_RULE_DETAILS WHERE RULE_ID IN (SELECT RULE_ID FROM CHECKLIST_RULE_HEADER WHERE CHECKLIST_ID = {0})
--#112 RemoveChecklist (DeleteChecklistActionRule): the rules of checklist {0}
DELETE FROM CHECKLIST_RULE_HEADER WHERE CHECKLIST_ID = {0}
--#113 RemoveChecklist (DeleteCheckListDepartmentLink): no table links a checklist to departments ({0} CHECKLIST_ID): removes nothing
SELECT {0}::integer AS CHECKLIST_ID WHERE false
--#114 RemoveChecklist (DeleteUserDepartment): no table holds a checklist's user departments ({0} CHECKLIST_ID): removes nothing
SELECT {0}::integer AS CHECKLIST_ID WHERE false
--#115 RemoveChecklist (DeleteChecklistUserGroupLink): the items' user groups went with #103; no further table links a checklist to user groups ({0} CHECKLIST_ID): removes nothing
SELECT {0}::integer AS CHECKLIST_ID WHERE false
--#116 RemoveChecklist (DeleteFileInfo): the header of checklist {0}, last
DELETE FROM CHECKLIST_MASTER WHERE CHECKLIST_ID = {0}
--#117 RemoveChecklist (GetChecklistDescription): the name of the removed checklist {0} (its root item's ITEM_DESCRIPTION, the item id being the checklist id), for the removal's log: as its operation log last gave it when the root item was created or updated
SELECT L.ITEM_DESCRIPTION FROM (SELECT regexp_replace(O.DESCRIPTION, '^Checklist (.*) has been (created|updated)$', '\1') AS ITEM_DESCRIPTION, O.OPERATION_LOG_ID FROM CHECKLIST_OPERATION_LOG O WHERE O.CHECKLIST_ITEM_ID = {0} AND O.DESCRIPTION ~ '^Checklist .* has been (created|updated)$') L ORDER BY L.OPERATION_LOG_ID DESC LIMIT 1
