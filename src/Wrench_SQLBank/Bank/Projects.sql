--#260 GetRecentList: the user's recently opened objects, latest first ({0} row count, {1} user id)
SELECT OBJECT_ID, OBJECT_TYPE, GROUP_TYPE, ACCESSED_ON FROM USER_RECENT_LIST WHERE USER_ID = {1} ORDER BY RECENT_ID DESC LIMIT {0}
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
