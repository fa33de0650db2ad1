--#28 a checklist assignment, the object it is on and whether it is active ({0} checklist assignment id)
SELECT H.CHECKLIST_ASSIGN_ID, H.CHECKLIST_ID, H.OBJECT_ID, H.OBJECT_TYPE, H.IS_ACTIVE FROM CHECKLIST_ASSIGNMENT_HDR H WHERE H.CHECKLIST_ASSIGN_ID = {0}
