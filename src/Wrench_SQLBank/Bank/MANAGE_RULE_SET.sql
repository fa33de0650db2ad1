--#2 VALIDATE_DUP_RULESETNAME: how many of the new rule set names a project has already ({0} quoted names, {1} ORDER_ID; COUNT is read)
SELECT count(*) AS "COUNT" FROM ORDER_RULE_SET_MSTR WHERE RULE_SET_NAME IN ({0}) AND ORDER_ID = {1}
--#4 VALIDATE_UPDATE_RULE_SET: another rule set of the project with the name ({0} ORDER_ID, {1} RULE_SET_ID, {2} name with its quotes doubled; CNT is read)
SELECT count(*) AS CNT FROM ORDER_RULE_SET_MSTR WHERE ORDER_ID = {0} AND RULE_SET_ID <> {1} AND RULE_SET_NAME = '{2}'
--#1 COUNT_RULE_SET_BY_PROJ_ID: how many of the rule sets belong to the project ({0} RULE_SET_ID list, {1} ORDER_ID; COUNT is read)
SELECT count(*) AS "COUNT" FROM ORDER_RULE_SET_MSTR WHERE RULE_SET_ID IN ({0}) AND ORDER_ID = {1}
