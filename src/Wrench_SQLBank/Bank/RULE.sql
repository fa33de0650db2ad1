--#3 VALIDATE_REMOVE_RULE_BY_RULESET_ID: the task rules made from the rules of the rule sets ({0} RULE_SET_ID list; COUNT is read)
SELECT count(*) AS "COUNT" FROM WBS_TASK_RULES WHERE RULE_ID IN (SELECT RULE_ID FROM ORDER_RULE WHERE RULE_SET_ID IN ({0}))
--#8 GetRuleCount: how many of the rules exist ({0} RULE_ID list; CNT is read)
SELECT count(*) AS CNT FROM ORDER_RULE WHERE RULE_ID IN ({0})
--#10 GetTaskRule: the progress type of the rule set of a rule ({0} RULE_ID; PROGRESS_VALUE_TYPE is read)
SELECT R.RULE_ID, S.RULE_SET_ID, S.PROGRESS_VALUE_TYPE FROM ORDER_RULE R JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = R.RULE_SET_ID WHERE R.RULE_ID = {0}
