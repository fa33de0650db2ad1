--#3 UpdateScheduleViolation (CWorkBreakdownStructure.UpdateScheduleViolation): the schedule violation marks of the tasks of WBS {0} are cleared before they are worked out again
UPDATE WBS_DETAILS SET SCHEDULE_VIOLATION = 0 WHERE WBS_ID = {0}
--#1 UpdateScheduleViolation (CWorkBreakdownStructure.UpdateScheduleViolation): the tasks of WBS {0} with their location (AREACODE_ID); none: nothing to check
SELECT TASK_ID, AREACODE_ID FROM WBS_DETAILS WHERE WBS_ID = {0} ORDER BY TASK_ID
--#2 UpdateScheduleViolation (CWorkBreakdownStructure.UpdateScheduleViolation): each task of WBS {0} once for itself and once for each summary task above it (G_PARENT_ID), with its summary flag and its plan, forecast and actual dates
WITH RECURSIVE R (TASK_ID, G_PARENT_ID) AS (
    SELECT TASK_ID, TASK_ID FROM WBS_DETAILS WHERE WBS_ID = {0}
    UNION ALL
    SELECT R.TASK_ID, P.PARENT_ID FROM R JOIN WBS_DETAILS P ON P.TASK_ID = R.G_PARENT_ID WHERE P.PARENT_ID IS NOT NULL AND P.PARENT_ID > 0)
SELECT R.TASK_ID, R.G_PARENT_ID, coalesce(D.IS_SUMMARY, 0) AS IS_SUMMARY, D.PLAN_START_DATE, D.PLAN_FINISH_DATE, D.FORECAST_START_DATE, D.FORECAST_FINISH_DATE, D.ACT_START_DATE, D.ACT_FINISH_DATE
FROM R JOIN WBS_DETAILS D ON D.TASK_ID = R.TASK_ID ORDER BY R.TASK_ID, R.G_PARENT_ID
--#4 UpdateScheduleViolation (CWorkBreakdownStructure.UpdateScheduleViolation): task {0} has dates outside those of its summary task (or, a summary task, of its children)
UPDATE WBS_DETAILS SET SCHEDULE_VIOLATION = 1 WHERE TASK_ID = {0}
