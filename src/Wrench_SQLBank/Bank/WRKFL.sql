--#1 GetChecklistInfo: whether checklists must be completed (SYS_CONFIG.CHKLST_TOBE_COMPLETED), for a triggered checklist ({0} checklist trigger id)
SELECT S.CHKLST_TOBE_COMPLETED FROM SYS_CONFIG S WHERE EXISTS (SELECT 1 FROM CHECKLIST_TRIGGER_HDR H WHERE H.CHECKLIST_TRIGGER_ID = {0})
