--#2178 takes a user group's access to a rule away ({0} RULE_ID, {1} GROUP_ID)
DELETE FROM ORDER_RULE_ACCESS_USER_GROUP WHERE RULE_ID = {0} AND GROUP_ID = {1}
--#1@CProjects.120 a project ({0} ORDER_ID; ValidateManageRuleAccess keeps ORDER_NO, START_DATE, END_DATE)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#327 the rules of a project among the given ones ({0} ORDER_ID, {1} quoted RULE_ID list)
SELECT R.RULE_ID, R.RULE_DESCRIPTION FROM ORDER_RULE R JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = R.RULE_SET_ID WHERE S.ORDER_ID = {0} AND R.RULE_ID::text IN ({1})
--#328 the user groups the given rules of a project are open to ({0} ORDER_ID, {1} quoted RULE_ID list; RULE_ID and GROUP_ID are read)
SELECT A.RULE_ID, A.GROUP_ID FROM ORDER_RULE_ACCESS_USER_GROUP A JOIN ORDER_RULE R ON R.RULE_ID = A.RULE_ID JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = R.RULE_SET_ID
WHERE S.ORDER_ID = {0} AND A.RULE_ID::text IN ({1})
