--#3 CHECKLIST_RECORDS: the checklist rules of an object's kind that may trigger a checklist on it ({0} object id, {1} object type)
SELECT R.* FROM CHECKLIST_RULE_HEADER R WHERE R.OBJECT_TYPE = {1} AND {0} > 0
--#4 CHECKLIST_RULE_RECORDS: the checklists triggered on an object, in a status ({0} object id, {1} object type, {2} status)
SELECT H.* FROM CHECKLIST_TRIGGER_HDR H WHERE H.OBJECT_ID = {0} AND H.OBJECT_TYPE = {1} AND H.STATUS = {2}
--#1 ACTIVE_CHECKLIST_RECORDS: the items of the checklists triggered on an object, in a status ({0} object id, {1} object type, {2} status)
SELECT D.*, H.OBJECT_ID, H.OBJECT_TYPE FROM CHECKLIST_TRIGGER_DTL D INNER JOIN CHECKLIST_TRIGGER_HDR H ON H.CHECKLIST_TRIGGER_ID = D.CHECKLIST_TRIGGER_ID
WHERE H.OBJECT_ID = {0} AND H.OBJECT_TYPE = {1} AND H.STATUS = {2}
--#9 CHECKLIST_HEADER: the header of a checklist ({0} checklist id)
SELECT M.CHECKLIST_ID, M.RECURRING_TYPE, M.CHECKLIST_HEADER, M.CHECKLIST_FOOTER FROM CHECKLIST_MASTER M WHERE M.CHECKLIST_ID = {0}
--#10 CHECKLIST_ITEM_DETAILS: the items of a checklist, in their order ({0} checklist id)
SELECT D.* FROM CHECKLIST_ITEM_DETAILS D WHERE D.CHECKLIST_ID = {0} ORDER BY D.ITEM_LEVEL, D.SL_NO
--#13@CChecklist.3 UpdateChecklistHeaders: sets a checklist's header fields ({0} SET list, {1} checklist id)
UPDATE CHECKLIST_MASTER SET {0} WHERE CHECKLIST_ID = {1}
--#9@CChecklist.5 GET_CHECKLIST: the checklists with their root item's description ({0} the caller's filter condition, " AND (...)" or empty)
SELECT C.* FROM (SELECT M.CHECKLIST_ID, M.RECURRING_TYPE, M.CHECKLIST_HEADER, M.CHECKLIST_FOOTER, D.ITEM_DESCRIPTION FROM CHECKLIST_MASTER M JOIN CHECKLIST_ITEM_DETAILS D ON D.CHECKLIST_ITEM_ID = M.CHECKLIST_ID) C WHERE 1 = 1 {0} ORDER BY C.CHECKLIST_ID
--#2@CChecklist.16 GET_CHECKLIST_ASSIGN_HEADER_DETAILS: the checklists assigned to objects of a type, with their header ({0} object ids, {1} object type, {2} the caller's filter condition, " AND (...)" or empty)
SELECT A.* FROM (SELECT H.CHECKLIST_ASSIGN_ID, H.CHECKLIST_ID, M.CHECKLIST_HEADER, M.CHECKLIST_FOOTER, H.OBJECT_ID, H.OBJECT_TYPE, H.ASSIGN_TYPE, H.IS_ACTIVE, H.RECURRING_TYPE, H.ASSIGNED_ON FROM CHECKLIST_ASSIGNMENT_HDR H JOIN CHECKLIST_MASTER M ON M.CHECKLIST_ID = H.CHECKLIST_ID) A WHERE A.OBJECT_ID IN ({0}) AND A.OBJECT_TYPE = {1} {2} ORDER BY A.CHECKLIST_ASSIGN_ID
--#1@CChecklist.16 GET_CHECKLIST_ASSIGN_DETAILS_DETAILS: the items of the checklists assigned to objects of a type ({0} object ids, {1} object type, {2} the caller's filter condition, " AND (...)" or empty)
SELECT A.* FROM (SELECT H.CHECKLIST_ASSIGN_ID, H.OBJECT_ID, H.OBJECT_TYPE, D.* FROM CHECKLIST_ASSIGNMENT_HDR H JOIN CHECKLIST_ITEM_DETAILS D ON D.CHECKLIST_ID = H.CHECKLIST_ID) A WHERE A.OBJECT_ID IN ({0}) AND A.OBJECT_TYPE = {1} {2} ORDER BY A.CHECKLIST_ASSIGN_ID, A.ITEM_LEVEL, A.SL_NO
