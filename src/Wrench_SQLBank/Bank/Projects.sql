--#260 GetRecentList: the user's recently opened objects, latest first ({0} row count, {1} user id)
SELECT OBJECT_ID, OBJECT_TYPE, GROUP_TYPE, ACCESSED_ON FROM USER_RECENT_LIST WHERE USER_ID = {1} ORDER BY RECENT_ID DESC LIMIT {0}
--#1 GET_ORDER_MASTER: the project (order) row ({0} ORDER_ID); callers keep the columns they read with FilterFields
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#2 UPDATE_ORDER_MASTER: changes a project ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_MASTER SET {0} WHERE ORDER_ID = {1}
--#6 UPDATE_ORDER_SETTINGS: changes the settings of a project ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_SETTINGS SET {0} WHERE ORDER_ID = {1}
--#1@CProjects.104 GetOrderDefects: the snags, issues and NCRs of a project ({0} ORDER_ID), each with its OBJECT_TYPE (SNAG, ISSUE, NCR) and OBJECT_ID
SELECT 'SNAG' AS OBJECT_TYPE, SNAG_ID AS OBJECT_ID FROM SNAG_HDR WHERE ORDER_ID = {0}
UNION ALL SELECT 'ISSUE', ISSUE_ID FROM ISSUE_HDR WHERE ORDER_ID = {0}
UNION ALL SELECT 'NCR', NCR_ID FROM NCR_HDR WHERE ORDER_ID = {0}
