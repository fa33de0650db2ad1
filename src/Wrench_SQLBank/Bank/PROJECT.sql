--#1035 takes the next {2} ids of counter column {1} of table {0}; returns the counter after the take
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#5 the team of a project ({0} ORDER_ID)
SELECT ORDER_ID, LOGIN_NAME, EDIT_WBS, EDIT_PROJECT, TIMESHEET_LEVEL_ID FROM ORDER_RESOURCES WHERE ORDER_ID = {0}
--#1 the project record ({0} ORDER_ID)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#2 STR_ORDER_SQL_1001: changes a project (order) row ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_MASTER SET {0} WHERE ORDER_ID = {1}
