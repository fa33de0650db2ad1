--#74 the tasks of a WBS ({0} WBS_ID; ReviseWBS keeps TASK_ID)
SELECT * FROM WBS_DETAILS WHERE WBS_ID = {0} ORDER BY SLNO
--#75 a WBS ({0} WBS_ID; ReviseWBS keeps WBS_REVNO)
SELECT * FROM WBS_HEADER WHERE WBS_ID = {0}
--#3010 records who revised a WBS, when and why ({0} login, {1} date, {2} WBS_ID, {3} reason with its quotes doubled)
UPDATE WBS_HEADER SET REVISED_BY = '{0}', REVISED_ON = '{1}', REVISED_REASON = '{3}' WHERE WBS_ID = {2}
--#1001 updates a WBS ({0} SET list, {1} WBS_ID)
UPDATE WBS_HEADER SET {0} WHERE WBS_ID = {1}
--#4@CWorkBreakdownStructure.ChangeTaskPosition ChangeTaskPosition: a task ({0} TASK_ID; SLNO, PARENT_ID and WBS_ID are kept)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}
--#89 the last serial number of the block of a task: the task and all the tasks under it ({0} TASK_ID; MAX_SLNO is read)
WITH RECURSIVE B AS (SELECT TASK_ID, SLNO FROM WBS_DETAILS WHERE TASK_ID = {0} UNION ALL SELECT D.TASK_ID, D.SLNO FROM WBS_DETAILS D JOIN B ON D.PARENT_ID = B.TASK_ID) SELECT max(SLNO) AS MAX_SLNO FROM B
--#87 the next sibling of a task: the first task after serial number {1} under parent {0} (0 for the top level) of WBS {2} (SLNO and TASK_ID are kept)
SELECT * FROM WBS_DETAILS WHERE coalesce(PARENT_ID, 0) = {0} AND SLNO > {1} AND WBS_ID = {2} ORDER BY SLNO LIMIT 1
--#84 the previous sibling of a task: the last task before serial number {1} under parent {0} (0 for the top level) of WBS {2} (SLNO and TASK_ID are read)
SELECT TASK_ID, SLNO FROM WBS_DETAILS WHERE coalesce(PARENT_ID, 0) = {0} AND SLNO < {1} AND WBS_ID = {2} ORDER BY SLNO DESC LIMIT 1
--#1060 sets aside a block of serial numbers of WBS {0}, from {1} to {2}, by negating them
UPDATE WBS_DETAILS SET SLNO = -SLNO WHERE WBS_ID = {0} AND SLNO BETWEEN {1} AND {2}
--#1058 shifts the serial numbers of WBS {1} from {2} to {3} by {0}
UPDATE WBS_DETAILS SET SLNO = SLNO + {0} WHERE WBS_ID = {1} AND SLNO BETWEEN {2} AND {3}
--#1059 puts a negated block of WBS {2} (from {3} to {4}) back, moved up by {0} - {1}
UPDATE WBS_DETAILS SET SLNO = -SLNO - ({0} - {1}) WHERE WBS_ID = {2} AND SLNO BETWEEN {3} AND {4}
--#91 a task after it moved ({0} TASK_ID)
SELECT TASK_ID, WBS_ID, PARENT_ID, SLNO, TASK_LEVEL, TASK_NAME FROM WBS_DETAILS WHERE TASK_ID = {0}
--#356 GetAdvancedTaskList: the display name of a task (row prefix {0}; WBS_LEVEL_DISPLAY_STYLE 0): its own name
{0}TASK_NAME
--#357 GetAdvancedTaskList: the display name of a task (row prefix {0}; WBS_LEVEL_DISPLAY_STYLE 1): the path of names from its top task down to it
(WITH RECURSIVE P AS (SELECT T.PARENT_ID, T.TASK_NAME::text AS PATH FROM WBS_DETAILS T WHERE T.TASK_ID = {0}TASK_ID UNION ALL SELECT T.PARENT_ID, T.TASK_NAME || ' / ' || P.PATH FROM WBS_DETAILS T JOIN P ON T.TASK_ID = P.PARENT_ID) SELECT PATH FROM P ORDER BY length(PATH) DESC LIMIT 1)
--#336 GetAdvancedTaskList by calendar period: the tasks of WBS {0} planned within the period from {1} to {2} ({3} filter, {4} display name of #356/#357); joined to #337 by UNION
SELECT WD.TASK_ID, WD.WBS_ID, WD.PARENT_ID, WD.SLNO, WD.TASK_LEVEL, WD.TASK_CODE, WD.TASK_NAME, {4} AS WBS_NAME, WD.STATUS, WD.IS_SUMMARY, WD.IS_MILESTONE,
    WD.PLAN_START_DATE, WD.PLAN_FINISH_DATE, WD.ACT_START_DATE, WD.ACT_FINISH_DATE, WD.PERCENT_COMPLETED
FROM WBS_DETAILS WD WHERE WD.WBS_ID = {0} AND WD.PLAN_START_DATE <= '{2}'::timestamp AND WD.PLAN_FINISH_DATE >= '{1}'::timestamp {3}
--#337 GetAdvancedTaskList, pending tasks: the tasks of WBS {0} not yet finished ({1} filter, {2} display name of #356/#357); joined to #336 by UNION
SELECT WD.TASK_ID, WD.WBS_ID, WD.PARENT_ID, WD.SLNO, WD.TASK_LEVEL, WD.TASK_CODE, WD.TASK_NAME, {2} AS WBS_NAME, WD.STATUS, WD.IS_SUMMARY, WD.IS_MILESTONE,
    WD.PLAN_START_DATE, WD.PLAN_FINISH_DATE, WD.ACT_START_DATE, WD.ACT_FINISH_DATE, WD.PERCENT_COMPLETED
FROM WBS_DETAILS WD WHERE WD.WBS_ID = {0} AND WD.ACT_FINISH_DATE IS NULL {1}
--#390 GetAdvancedTaskList by date: the tasks of WBS {0} under way on {1} (actually started by then and not finished before it; {2} filter, {3} display name of #356/#357), by actual start
SELECT WD.TASK_ID, WD.WBS_ID, WD.PARENT_ID, WD.SLNO, WD.TASK_LEVEL, WD.TASK_CODE, WD.TASK_NAME, {3} AS WBS_NAME, WD.STATUS, WD.IS_SUMMARY, WD.IS_MILESTONE,
    WD.PLAN_START_DATE, WD.PLAN_FINISH_DATE, WD.ACT_START_DATE, WD.ACT_FINISH_DATE, WD.PERCENT_COMPLETED
FROM WBS_DETAILS WD WHERE WD.WBS_ID = {0} AND WD.ACT_START_DATE <= '{1}'::timestamp AND (WD.ACT_FINISH_DATE IS NULL OR WD.ACT_FINISH_DATE >= '{1}'::timestamp) {2}
ORDER BY WD.ACT_START_DATE, WD.SLNO
