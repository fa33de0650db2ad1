--#1 GET_CHILD_ACT_DATES: the actual dates of the parent of task {1}, or of task {0} itself when {1} is -1 (a new task under parent {0})
SELECT P.ACT_START_DATE, P.ACT_FINISH_DATE FROM WBS_DETAILS P
WHERE P.TASK_ID = CASE WHEN {1} = -1 THEN {0} ELSE (SELECT T.PARENT_ID FROM WBS_DETAILS T WHERE T.TASK_ID = {1}) END
--#2 GET_CHILD_FORECAST_DATES: the plan and forecast dates of the parent of task {1}, or of task {0} itself when {1} is -1 (a new task under parent {0})
SELECT P.PLAN_START_DATE, P.PLAN_FINISH_DATE, P.FORECAST_START_DATE, P.FORECAST_FINISH_DATE FROM WBS_DETAILS P
WHERE P.TASK_ID = CASE WHEN {1} = -1 THEN {0} ELSE (SELECT T.PARENT_ID FROM WBS_DETAILS T WHERE T.TASK_ID = {1}) END
--#3 GET_CHILD_PLAN_DATES: the span of the child tasks of task {0} (earliest starts, latest finishes) and the task's own STATUS ({1} repeats the task, -1 for a new task)
SELECT min(C.PLAN_START_DATE) AS PLAN_START_DATE, max(C.PLAN_FINISH_DATE) AS PLAN_FINISH_DATE, min(C.FORECAST_START_DATE) AS FORECAST_START_DATE,
    max(C.FORECAST_FINISH_DATE) AS FORECAST_FINISH_DATE, min(C.ACT_START_DATE) AS ACT_START_DATE, max(C.ACT_FINISH_DATE) AS ACT_FINISH_DATE,
    (SELECT T.STATUS FROM WBS_DETAILS T WHERE T.TASK_ID = {1}) AS STATUS
FROM WBS_DETAILS C WHERE C.PARENT_ID = {0}
--#4 PREV_GET_TASK_DATES: the stored dates of task {0}
SELECT TASK_ID, PARENT_ID, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACT_START_DATE, ACT_FINISH_DATE FROM WBS_DETAILS WHERE TASK_ID = {0}
--#54@CWorkBreakdownStructure.ValidateManageRoleActualDuration whether the role (user group) of a task's actual duration exists ({0} GROUP_CODE; COUNT is read)
SELECT count(*) AS "COUNT" FROM USER_GROUP_MSTR WHERE GROUP_CODE = {0}
--#88@CWorkBreakdownStructure.ValidateManageRoleActualDuration the activity of a task's actual duration ({0} ACTIVITY_ID; a row when it exists)
SELECT ACTIVITY_ID, ACTIVITY_DESCRIPTION FROM TSHT_ACTIVITY_MASTER WHERE ACTIVITY_ID = {0}
--#89@CWorkBreakdownStructure.ValidateManageRoleActualDuration the discipline of a task's actual duration ({0} DISCIPLINE_CODE; a row when it exists)
SELECT DISCPLINE_ID, DISCPLINE_CODE FROM DISCIPLINE_MSTR WHERE DISCPLINE_CODE = '{0}'
