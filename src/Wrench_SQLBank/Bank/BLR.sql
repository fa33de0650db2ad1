--#141 InheritRulesetToTask: the rule sets of the project of task {0} that link tasks by a criteria (ORDER_ID, TASK_LINK_CRITERIA, RULE_SET_ID are kept)
SELECT * FROM (SELECT R.ORDER_ID, R.TASK_LINK_CRITERIA, R.RULE_SET_ID FROM ORDER_RULE_SET_MSTR R JOIN WBS_HEADER H ON H.ORDER_ID = R.ORDER_ID JOIN WBS_DETAILS D ON D.WBS_ID = H.WBS_ID
WHERE D.TASK_ID = {0} AND coalesce(R.TASK_LINK_CRITERIA, '') <> '') T
--#100 InheritRulesetToTask: the rule sets task {0} already has (RULE_SET_ID is kept)
SELECT RULE_SET_ID FROM WBS_TASK_RULE_SET WHERE TASK_ID = {0}
