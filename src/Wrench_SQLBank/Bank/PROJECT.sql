--#1035 takes the next {2} ids of counter column {1} of table {0}; returns the counter after the take
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#5 the team of a project ({0} ORDER_ID)
SELECT ORDER_ID, LOGIN_NAME, EDIT_WBS, EDIT_PROJECT, TIMESHEET_LEVEL_ID FROM ORDER_RESOURCES WHERE ORDER_ID = {0}
--#1 the project record ({0} ORDER_ID)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#30088 TM_GUEST_USER_GROUPS: the personal folders published to the user groups of the guest user, which a new user group is given too
SELECT DISTINCT P.FOLDER_ID FROM PERSONAL_FOLDER_PUBLISH P INNER JOIN USERS_IN_GROUP G ON G.GROUP_CODE = P.OBJECT_ID AND P.OBJECT_TYPE = 1
INNER JOIN SYS_CONFIG S ON upper(G.LOGIN_NAME) = upper(S.GUEST_USER_LOGIN_NAME)
--#1@CPersonalFolder.35 GetProjectFromProjectID: the descriptions of projects ({0}: 5,7,9) a personal folder is published to or withdrawn from, for its log
SELECT ORDER_ID, ORDER_DESCRIPTION FROM ORDER_MASTER WHERE ORDER_ID IN ({0})
--#2 STR_ORDER_SQL_1001: changes a project (order) row ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_MASTER SET {0} WHERE ORDER_ID = {1}
--#30031 STR_ORDER_SQL_001: the project record ({0} ORDER_ID)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
