--#45 the tasks of a WBS ({0} WBS_ID; ProcessTaskRules keeps TASK_ID)
SELECT * FROM WBS_DETAILS WHERE WBS_ID = {0} ORDER BY SLNO
--#4 a task ({0} TASK_ID; ManageTaskRuleLinking keeps PROGRESS_VALUE_TYPE and TASK_REVNO)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}
--#392 the milestones of a task closed on a date, which the daily muster links to their stage ({0} TASK_ID; RULE_ID and ACT_FINISH_DATE are read)
SELECT RULE_ID, ACT_FINISH_DATE FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND RULE_TYPE = 1 AND ACT_FINISH_DATE IS NOT NULL ORDER BY ACT_FINISH_DATE
--#338 the stage rule of a task a date falls in: the first not closed before it ({0} TASK_ID, {1} the date as yyyy/MM/dd HH:mm:ss.fff; RULE_ID is read)
SELECT RULE_ID FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND RULE_TYPE = 0 AND (ACT_FINISH_DATE IS NULL OR ACT_FINISH_DATE >= to_timestamp('{1}', 'YYYY/MM/DD HH24:MI:SS.MS')) ORDER BY SL_NO LIMIT 1
--#1023 changes a rule of a task ({0} SET list, {1} TASK_ID, {2} RULE_ID)
UPDATE WBS_TASK_RULES SET {0} WHERE TASK_ID = {1} AND RULE_ID = {2}
--#393 the milestones of a task linked to a stage, which a pack-repro unlinks ({0} TASK_ID; RULE_ID is read)
SELECT RULE_ID FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND PARENT_RULE_ID IS NOT NULL
