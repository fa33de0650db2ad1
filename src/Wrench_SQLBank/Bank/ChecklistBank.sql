--#1 DeleteRevisionChecklist: the checklists triggered on a deleted revision of a document (object type 0) removed ({0} IDOC_ID, {1} INT_REV_NO)
DELETE FROM CHECKLIST_TRIGGER_HDR WHERE OBJECT_TYPE = 0 AND OBJECT_ID = {0} AND OBJECT_REV_NO = {1}
--#2 DeleteRevisionChecklistItems: the items of the checklists removed just before (no trigger left) removed ({0} IDOC_ID, {1} INT_REV_NO)
DELETE FROM CHECKLIST_TRIGGER_DTL WHERE CHECKLIST_TRIGGER_ID NOT IN (SELECT CHECKLIST_TRIGGER_ID FROM CHECKLIST_TRIGGER_HDR)
