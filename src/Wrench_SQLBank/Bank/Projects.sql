--#260 GetRecentList: the user's recently opened objects, latest first ({0} row count, {1} user id)
SELECT OBJECT_ID, OBJECT_TYPE, GROUP_TYPE, ACCESSED_ON FROM USER_RECENT_LIST WHERE USER_ID = {1} ORDER BY RECENT_ID DESC LIMIT {0}
--#1 GET_ORDER_MASTER: the project (order) row ({0} ORDER_ID); callers keep the columns they read with FilterFields
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#2 UPDATE_ORDER_MASTER: changes a project ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_MASTER SET {0} WHERE ORDER_ID = {1}
--#6 UPDATE_ORDER_SETTINGS: changes the settings of a project ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_SETTINGS SET {0} WHERE ORDER_ID = {1}
