--#1 DEP_GET_TASKS_FOR_REFRESH (RefreshTaskRule): the rules of the rule sets the chosen tasks take, each marked U when the task has the rule already and I when it has not yet ({0} the conditions: " AND " and the clauses of #3 to #6)
SELECT H.WBS_ID, H.WBS_REVNO, H.ORDER_ID, D.TASK_ID, CASE WHEN EXISTS (SELECT 1 FROM WBS_TASK_RULES W WHERE W.TASK_ID = D.TASK_ID AND W.RULE_ID = R.RULE_ID) THEN 'U' ELSE 'I' END AS OP_TYPE,
R.RULE_ID, R.RULE_DESCRIPTION, R.SL_NO, R.COMPLETION_PERCENTAGE_RULE, R.COMPLETION_CUST_PERCENTAGE_RULE, R.PLAN_FINISH_DATE, R.FORECAST_FINISH_DATE, R.RULE_TEXT, R.RULE_TEXT_INTERNAL, S.PROGRESS_VALUE_TYPE
FROM WBS_TASK_RULE_SET T JOIN WBS_DETAILS D ON D.TASK_ID = T.TASK_ID AND D.TASK_REVNO = T.TASK_REV_NO JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID
JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = T.RULE_SET_ID JOIN ORDER_RULE R ON R.RULE_SET_ID = T.RULE_SET_ID
WHERE 1 = 1 {0} ORDER BY D.TASK_ID, R.SL_NO
--#2 DEP_UPDATE_ORDER_B (ManageLastRefreshDate): marks when and by whom the task rules of a project were refreshed ({0} SET list, {1} ORDER_ID)
UPDATE ORDER_MASTER SET {0} WHERE ORDER_ID = {1}
--#3 DEP_WBS_ACTIVITY_TO_REFRESH: the clause of #1 for the chosen activities, task rows of the WBS ({0} their ids)
D.TASK_ID IN ({0})
--#4 DEP_WBS_MILESTONELATE_TO_REFRESH: the clause of #1 for the chosen late milestones, task rows of the WBS ({0} their ids)
D.TASK_ID IN ({0})
--#5 DEP_WBS_MILESTONE_TO_REFRESH: the clause of #1 for the chosen milestones, task rows of the WBS ({0} their ids)
D.TASK_ID IN ({0})
--#6 DEP_WBS_TASK_TO_REFRESH: the clause of #1 for the chosen tasks ({0} their TASK_IDs)
D.TASK_ID IN ({0})
