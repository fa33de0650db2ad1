--#20@CChecklist.ValidateUpdateChecklist ValidateUpdateChecklist: EXIST '1' when another item of checklist {0} than item {1} has the description {2}, else '0' (read as text)
SELECT CASE WHEN EXISTS (SELECT 1 FROM CHECKLIST_ITEM_DETAILS WHERE CHECKLIST_ID = {0} AND CHECKLIST_ITEM_ID <> {1} AND ITEM_DESCRIPTION = '{2}') THEN '1' ELSE '0' END AS EXIST
