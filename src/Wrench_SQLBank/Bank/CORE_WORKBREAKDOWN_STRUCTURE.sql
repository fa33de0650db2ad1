--#1 the header of a WBS with its project ({0} WBS_ID; ValidateReopenWBS keeps STATUS and ORDER_STATUS with FilterFields)
SELECT * FROM (SELECT H.WBS_ID, H.ORDER_ID, H.STATUS, H.WBS_REVNO, H.REMARKS, H.CREATED_BY, H.CREATED_ON, H.LAST_EDITED_BY, H.LAST_EDITED_ON,
       O.ORDER_NO, O.ORDER_DESCRIPTION, O.STATUS AS ORDER_STATUS
FROM WBS_HEADER H LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) W
WHERE W.WBS_ID = {0}
--#6 GetTaskList, run ahead of #7 in its batch: whether login {1} may edit the tasks of WBS {0} (its project manager, an EDIT_WBS resource of the project or a WBS user with a permission), kept for #7
DROP TABLE IF EXISTS pg_temp.WBS_TASK_LIST_ACCESS; CREATE TEMP TABLE WBS_TASK_LIST_ACCESS AS
SELECT H.WBS_ID, CASE WHEN O.PROJECT_MANAGER = '{1}' OR EXISTS (SELECT 1 FROM ORDER_RESOURCES R WHERE R.ORDER_ID = H.ORDER_ID AND R.LOGIN_NAME = '{1}' AND R.EDIT_WBS = 1)
    OR EXISTS (SELECT 1 FROM WBS_USERS U WHERE U.WBS_ID = H.WBS_ID AND U.LOGIN_NAME = '{1}' AND U.WBS_PERMISSION > 0) THEN 1 ELSE 0 END AS CAN_EDIT
FROM WBS_HEADER H LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID WHERE H.WBS_ID = {0}
--#7 GetTaskList: the tasks of WBS {0} ({1} level columns of CORE_RESOURCE #1, {2} filter on WD, {3} display name of #356; {4}, "AND 1=0" when no workflow document field is asked for, is not used: no such field is read here); the caller keeps the fields it asks for with FilterFields
SELECT * FROM (SELECT WD.*, H.ORDER_ID AS WBS_ORDER_ID, {3} AS TASK_DISPLAY_NAME, coalesce(A.CAN_EDIT, 0) AS CAN_EDIT, 1 AS CAN_VIEW, 0 AS CANT_VIEW_ALL_CHILD, 0 AS IS_CHECKEDOUT, 0 AS ROW_STATUS,
    CASE WHEN WD.IS_DOCUMENTTASK = 1 THEN 1 ELSE 0 END AS HAS_DOCUMENT,
    (SELECT min(RS.RULE_SET_ID) FROM WBS_TASK_RULE_SET RS WHERE RS.TASK_ID = WD.TASK_ID) AS RULE_SET_ID,
    0 AS HAS_LINKED_TASK {1}
FROM WBS_DETAILS WD JOIN WBS_HEADER H ON H.WBS_ID = WD.WBS_ID LEFT JOIN GENEALOGY GT ON GT.GENO_KEY = WD.GENO_KEY LEFT JOIN GENEALOGY GD ON GD.GENO_KEY = WD.DOC_GENO_KEY
    LEFT JOIN WBS_TASK_LIST_ACCESS A ON A.WBS_ID = WD.WBS_ID
WHERE WD.WBS_ID = {0} {2}) WD
--#116 GetTaskList: the number of tasks of WBS {0}
SELECT count(*) AS TASK_COUNT FROM WBS_DETAILS WHERE WBS_ID = {0}
--#160 GetTaskList: the deepest level of the project areas that tasks of WBS {0} use (no row when none does)
SELECT max(A.SL_NO) AS MAX_LEVEL FROM WBS_DETAILS WD JOIN WBS_HEADER H ON H.WBS_ID = WD.WBS_ID JOIN ORDER_AREA A ON A.ORDER_ID = H.ORDER_ID AND A.ORD_AREA_ID = WD.AREACODE_ID WHERE WD.WBS_ID = {0} HAVING count(*) > 0
--#202 GetTaskList: the deepest level of the project systems that tasks of WBS {0} use (no row when none does)
SELECT count(*) - 1 AS MAX_LEVEL FROM WBS_DETAILS WD JOIN WBS_HEADER H ON H.WBS_ID = WD.WBS_ID JOIN ORDER_SYSTEM S ON S.ORDER_ID = H.ORDER_ID AND S.ORD_SYS_ID = WD.SYSTEM_ID WHERE WD.WBS_ID = {0} HAVING count(*) > 0
--#356 the display name of a task (row prefix {0}): its name
{0}TASK_NAME
--#357 the display name of a task (row prefix {0}): its genealogy level code and its name
coalesce((SELECT G.LEVEL_CODE || ' ' FROM GENEALOGY G WHERE G.GENO_KEY = {0}GENO_KEY), '') || {0}TASK_NAME
