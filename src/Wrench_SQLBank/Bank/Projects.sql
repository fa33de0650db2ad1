--#260 GetRecentList: the user's recently opened objects, latest first ({0} row count, {1} user id)
SELECT OBJECT_ID, OBJECT_TYPE, GROUP_TYPE, ACCESSED_ON FROM USER_RECENT_LIST WHERE USER_ID = {1} ORDER BY RECENT_ID DESC LIMIT {0}
--#1@CProjects.119 ValidateManageTimeSheetLockExceptions (CheckTimelogLockExceptionStatusByExceptionId): the lock exceptions {0} and their status
SELECT EXCEPTION_ID, STATUS, DATE_FROM, DATE_TO, VALIDITY_DATE FROM ORDER_TIMELOG_LOCK_EXCEPTIONS WHERE EXCEPTION_ID IN ({0})
--#2@CProjects.119 ManageTimeSheetLockExceptions (DeleteTimelogLockExceptionsByExceptionId): removes lock exception {0}
DELETE FROM ORDER_TIMELOG_LOCK_EXCEPTIONS WHERE EXCEPTION_ID = {0}
--#3@CProjects.119 ValidateManageTimeSheetLockExceptions (GetOrderDetails): project {0}
SELECT ORDER_ID, ORDER_NO, START_DATE, END_DATE FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#11@CProjects.119 ManageTimeSheetLockExceptions (UpdateTimelogLockExceptionsDetails): sets {0} on lock exception {1}
UPDATE ORDER_TIMELOG_LOCK_EXCEPTIONS SET {0} WHERE EXCEPTION_ID = {1}
--#2@CProjects.65 GetOrderInfo: a project ({0} ORDER_ID; ValidateManageRule keeps ORDER_NO, START_DATE, END_DATE)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#1@CProjects.65 GetOrderDescription: the rule sets of a project with their rules ({0} ORDER_ID; RULE_SET_ID and RULE_DESCRIPTION are read)
SELECT S.RULE_SET_ID, R.RULE_ID, R.RULE_DESCRIPTION FROM ORDER_RULE_SET_MSTR S LEFT JOIN ORDER_RULE R ON R.RULE_SET_ID = S.RULE_SET_ID WHERE S.ORDER_ID = {0}
--#5@CProjects.65 PrjGetRuleDescriptionCount: another rule of the rule set with the description ({0} RULE_SET_ID, {1} description with its quotes doubled, {2} RULE_ID; COUNT is read)
SELECT count(*) AS "COUNT" FROM ORDER_RULE WHERE RULE_SET_ID = {0} AND RULE_DESCRIPTION = '{1}' AND RULE_ID <> {2}
--#4@CProjects.65 PrjGetRuleCount: how many of the rules belong to the project ({0} ORDER_ID, {1} RULE_ID list; COUNT is read)
SELECT count(*) AS "COUNT" FROM ORDER_RULE R JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = R.RULE_SET_ID WHERE S.ORDER_ID = {0} AND R.RULE_ID IN ({1})
--#1 GET_ORDER_MASTER: the project (order) row ({0} ORDER_ID); callers keep the columns they read with FilterFields
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#2 UPDATE_ORDER_MASTER: changes a project ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_MASTER SET {0} WHERE ORDER_ID = {1}
--#6 UPDATE_ORDER_SETTINGS: changes the settings of a project ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_SETTINGS SET {0} WHERE ORDER_ID = {1}
--#1@CProjects.95 a project ({0} ORDER_ID; START_DATE and END_DATE are kept)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#251@CProjects.95 the roles booked on a project ({0} ORDER_ID)
SELECT ORDER_GROUP_BOOKING_ID, GROUP_ID, BUDGETED_DURATION FROM ORDER_GROUP_BOOKING WHERE ORDER_ID = {0}
--#211@CProjects.95 an actual duration a role booked on a project ({0} ORDER_GROUP_ACTUAL_ID)
SELECT * FROM ORDER_GROUP_ACTUAL WHERE ORDER_GROUP_ACTUAL_ID = {0}
--#1@CProjects.104 GetOrderDefects: the snags, issues and NCRs of a project ({0} ORDER_ID), each with its OBJECT_TYPE (SNAG, ISSUE, NCR) and OBJECT_ID
SELECT 'SNAG' AS OBJECT_TYPE, SNAG_ID AS OBJECT_ID FROM SNAG_HDR WHERE ORDER_ID = {0}
UNION ALL SELECT 'ISSUE', ISSUE_ID FROM ISSUE_HDR WHERE ORDER_ID = {0}
UNION ALL SELECT 'NCR', NCR_ID FROM NCR_HDR WHERE ORDER_ID = {0}
--#301 the roles (user groups) the users of a project hold there, to copy to another project ({0} ORDER_ID)
SELECT LOGIN_NAME, USER_GROUP_ID, BUDGETED_DURATION FROM ORDER_RES_GROUP WHERE ORDER_ID = {0}
--#302 the roles of a project whose user is no longer in the role's user group, which a copy of the project does not keep ({0} ORDER_ID)
SELECT R.LOGIN_NAME, R.USER_GROUP_ID FROM ORDER_RES_GROUP R WHERE R.ORDER_ID = {0}
AND NOT EXISTS (SELECT 1 FROM USERS_IN_GROUP G WHERE G.GROUP_CODE = R.USER_GROUP_ID AND upper(G.LOGIN_NAME) = upper(R.LOGIN_NAME))
--#139 the resources of an area of a project ({0} ORDER_ID, {1} AREA_CODE)
SELECT R.* FROM ORDER_AREA_RESOURCES R JOIN ORDER_AREA A ON A.ORD_AREA_ID = R.ORD_AREA_ID AND A.ORDER_ID = R.ORDER_ID WHERE A.ORDER_ID = {0} AND A.AREA_CODE = '{1}'
--#140 the resources of a system of a project ({0} ORDER_ID, {1} SYSTEM_CODE)
SELECT R.* FROM ORDER_SYSTEM_RESOURCES R JOIN ORDER_SYSTEM S ON S.ORD_SYS_ID = R.ORD_SYS_ID AND S.ORDER_ID = R.ORDER_ID WHERE S.ORDER_ID = {0} AND S.SYSTEM_CODE = '{1}'
--#141 the vendors of a system of a project ({0} ORDER_ID, {1} SYSTEM_CODE)
SELECT V.* FROM ORDER_SYSTEM_VENDORS V JOIN ORDER_SYSTEM S ON S.ORD_SYS_ID = V.ORD_SYS_ID AND S.ORDER_ID = V.ORDER_ID WHERE S.ORDER_ID = {0} AND S.SYSTEM_CODE = '{1}'
--#99@CProjects.69 the rule set whose date criteria are set: its project and name ({0} RULE_SET_ID)
SELECT RULE_SET_ID, ORDER_ID, RULE_SET_NAME FROM ORDER_RULE_SET_MSTR WHERE RULE_SET_ID = {0}
--#104@CProjects.69 a rule of the rule set whose date criteria are set ({0} RULE_SET_ID, {1} RULE_ID; RULE_DESCRIPTION is read)
SELECT RULE_ID, RULE_DESCRIPTION FROM ORDER_RULE WHERE RULE_SET_ID = {0} AND RULE_ID = {1}
