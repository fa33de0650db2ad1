--#28 a checklist assignment, the object it is on and whether it is active ({0} checklist assignment id)
SELECT H.CHECKLIST_ASSIGN_ID, H.CHECKLIST_ID, H.OBJECT_ID, H.OBJECT_TYPE, H.IS_ACTIVE FROM CHECKLIST_ASSIGNMENT_HDR H WHERE H.CHECKLIST_ASSIGN_ID = {0}
--#26@CChecklist.ValidateManageManualCheckpointAssignment ValidateManageManualCheckpointAssignment: another check point added by hand to the assignment with the same description ({0} checklist assignment id, {1} checklist item id, {2} description)
SELECT CHECKLIST_ITEM_ID FROM CHECKLIST_ASSIGNMENT_DTL WHERE CHECKLIST_ASSIGN_ID = {0} AND CHECKLIST_ITEM_ID <> {1} AND IS_MANUAL = 1 AND MANUAL_ITEM_DESCRIPTION = {2}
--#27@CChecklist.ValidateManageManualCheckpointAssignment ValidateManageManualCheckpointAssignment: another check point of the assignment under the same parent ({1}, 0 for none) with the rewritten description ({0} checklist assignment id, {2} checklist item id, {3} description)
SELECT CHECKLIST_ITEM_ID FROM CHECKLIST_ASSIGNMENT_DTL WHERE CHECKLIST_ASSIGN_ID = {0} AND coalesce(PARENT_ITEM_ID, 0) = {1} AND CHECKLIST_ITEM_ID <> {2} AND MANUAL_ITEM_DESCRIPTION = {3}
