--#9201@CProjects.GetSchemaManageTimesheetActivity ValidateManageTimesheetActivity (GET_COUNT_ACTIVITY): how many of the activities {0} exist
SELECT COUNT(*) AS COUNT FROM TSHT_ACTIVITY_MASTER WHERE ACTIVITY_ID IN ({0})
--#159 the rule set a task is linked to ({0} TASK_ID, bound; ProcessTaskRule keeps RULE_SET_ID, RULE_SET_TYPE, PROGRESS_VALUE_TYPE)
SELECT * FROM (SELECT L.TASK_ID, S.RULE_SET_ID, S.RULE_SET_TYPE, S.PROGRESS_VALUE_TYPE FROM WBS_TASK_RULE_SET L JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = L.RULE_SET_ID) T
WHERE T.TASK_ID = {0}::int
--#252 the date criteria a task's rules follow ({0} TASK_ID, bound; a row makes the rules follow one another)
SELECT * FROM WBS_RULE_DATE_CRITERIA WHERE TASK_ID = {0}::int
