--#4 Remove_RuleAssnt_RuleSet: the tasks' assignments of a rule set ({0} RULE_SET_ID)
DELETE FROM WBS_TASK_RULE_SET WHERE RULE_SET_ID = {0}
--#7 Remove_Rule_RuleSet: the date criteria of a rule set and its rules ({0} RULE_SET_ID)
DELETE FROM ORDER_RULE_DATE_CRITERIA_DTL WHERE RULE_SET_ID = {0}; DELETE FROM ORDER_RULE_DATE_CRITERIA WHERE RULE_SET_ID = {0}
--#5 Remove_RuleDetail_RuleSet: the attribute details of the rules of a rule set ({0} RULE_SET_ID)
DELETE FROM ORDER_RULE_DTLS WHERE RULE_ID IN (SELECT RULE_ID FROM ORDER_RULE WHERE RULE_SET_ID = {0})
--#3 Remove_Rule: the user groups the rules of a rule set are open to ({0} RULE_SET_ID)
DELETE FROM ORDER_RULE_ACCESS_USER_GROUP WHERE RULE_ID IN (SELECT RULE_ID FROM ORDER_RULE WHERE RULE_SET_ID = {0})
--#1 RemoveCustomRule: the list values of the custom-property details of the rules of a rule set ({0} RULE_SET_ID)
DELETE FROM ORDER_RULE_CUSTOM_LOV_DTLS WHERE CUSTOM_RULE_ID IN (SELECT C.CUSTOM_RULE_ID FROM ORDER_RULE_CUSTOM_DTLS C JOIN ORDER_RULE R ON R.RULE_ID = C.RULE_ID WHERE R.RULE_SET_ID = {0})
--#2 RemoveCustomRuleDetail: the custom-property details of the rules of a rule set ({0} RULE_SET_ID)
DELETE FROM ORDER_RULE_CUSTOM_DTLS WHERE RULE_ID IN (SELECT RULE_ID FROM ORDER_RULE WHERE RULE_SET_ID = {0})
--#6 Remove_RuleSet: a rule set of a project and its rules ({0} ORDER_ID, {1} RULE_SET_ID)
DELETE FROM ORDER_RULE WHERE RULE_SET_ID IN (SELECT RULE_SET_ID FROM ORDER_RULE_SET_MSTR WHERE ORDER_ID = {0} AND RULE_SET_ID = {1}); DELETE FROM ORDER_RULE_SET_MSTR WHERE ORDER_ID = {0} AND RULE_SET_ID = {1}
--#8 UpdateRuleSet: changes a rule set of a project ({0} SET list, {1} RULE_SET_ID, {2} ORDER_ID)
UPDATE ORDER_RULE_SET_MSTR SET {0} WHERE RULE_SET_ID = {1} AND ORDER_ID = {2}
