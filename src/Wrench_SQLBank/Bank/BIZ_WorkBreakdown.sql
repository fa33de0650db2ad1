--#2 GetTask: task {0} on its own, with its duration and plan dates (ManageAutoSchedule of a task with no links)
SELECT D.TASK_ID, D.TASK_NAME, trunc(D.BUDGETED_DURATION)::integer AS BUDGETED_DURATION, D.PLAN_START_DATE, D.PLAN_FINISH_DATE, D.AUTO_SCHEDULE_ENABLED, NULL::integer AS PRE_TASK_ID, NULL::varchar AS TYPE, NULL::varchar AS LAG,
    NULL::integer AS NEW_BUDGETED_DURATION, NULL::timestamp AS NEW_PLAN_START_DATE, NULL::timestamp AS NEW_PLAN_FINISH_DATE, NULL::varchar AS WARNING
FROM WBS_DETAILS D WHERE D.TASK_ID = {0}
--#3 GetTaskAndRelations: task {0} and the tasks linked to it as predecessor or successor, one row a task of each link (no rows when it has no links)
SELECT D.TASK_ID, D.TASK_NAME, trunc(D.BUDGETED_DURATION)::integer AS BUDGETED_DURATION, D.PLAN_START_DATE, D.PLAN_FINISH_DATE, D.AUTO_SCHEDULE_ENABLED, L.PRE_TASK_ID, L.TYPE, L.LAG
FROM TASK_LINKED_WBS_DTL L JOIN WBS_DETAILS D ON D.TASK_ID = L.TASK_ID OR D.TASK_ID = L.PRE_TASK_ID
WHERE L.TASK_ID = {0} OR L.PRE_TASK_ID = {0}
ORDER BY D.TASK_ID
--#1 GetRelatedFileDetails: the files related to task {0} (RELATED_FILES; an empty table when it has none)
SELECT * FROM WBS_TASK_RELATED_FILES WHERE TASK_ID = {0}
